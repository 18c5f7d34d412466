/*
 * Disposable source raising an event that carries a decoded frame status and the frame's metadata.
 */
using System;

namespace Gardalor
{
    public interface IDecodedFrameStatusSource : IDisposable
    {
        event Action<Gardalor.DecodingSystem.DecodedFrameStatus, IFrameMetadata> FrameStatusChanged;
    }
}
