/*
 * Disposable source of events that pair a decoded frame status with frame metadata.
 */
using System;
using Gardalor.DecodingSystem;

public interface IDecodedFrameNotifier : IDisposable
{
    event Action<DecodedFrameStatus, IFrameMetadata> FrameStatusChanged;
}
