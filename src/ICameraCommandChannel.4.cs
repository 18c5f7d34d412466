/*
 * A disposable channel that executes camera commands and raises NewEvent for incoming raw events.
 */
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using System;

public interface ICameraCommandChannel : IDisposable
{
    void Execute(CameraCommand command);

    event EventHandler<EventArg<RawEvent>> NewEvent;
}
