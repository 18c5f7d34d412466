/*
 * Disposable source of a FrameDecoded event that carries a decode status and the frame.
 */
using System;

public interface IFrameDecodeNotifier : IDisposable
{
    event Action<Gardalor.DecodingSystem.DecodedFrameStatus, IReferencedFrame> FrameDecoded;
}
