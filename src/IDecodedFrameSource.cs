/*
 * Disposable source that raises FrameDecoded with a decode status and the frame.
 */
using Gardalor.DecodingSystem;
using System;

#pragma warning disable 1591
#pragma warning disable 1591
public interface IDecodedFrameSource : IDisposable
{
    event Action<DecodedFrameStatus, IDecodedFrame> FrameDecoded;
}
#pragma warning restore 1591
