/*
 * Disposable source of an event reporting a decoded frame status together with the encoded frame.
 */
using System;
using Gardalor;
using Gardalor.DecodingSystem;

public interface IDecodedFrameNotifier : IDisposable
{
    event Action<DecodedFrameStatus, IEncodedFrame>
        FrameStatusChanged;
}
