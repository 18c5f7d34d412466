/*
 * Disposable camera event source that accepts commands and raises NewEvent carrying raw events.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface ICameraEventSource : IDisposable
{
    void Execute(CameraCommand command);

    event EventHandler<EventArg<RawEvent>> NewEvent;
}
