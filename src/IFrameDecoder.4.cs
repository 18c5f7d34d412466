/*
 * Disposable decoder contract that raises an event carrying a decode status and the encoded frame.
 */
using Gardalor.DecodingSystem;
using System;

public interface IFrameDecoder : IDisposable
{
    event Action<DecodedFrameStatus, IEncodedFrame> DecodedFrameReceived;
}
