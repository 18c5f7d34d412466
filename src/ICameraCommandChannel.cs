/*
 * Disposable channel that executes CameraCommand values and raises NewEvent with RawEvent
 * payloads.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface ICameraCommandChannel : IDisposable
{
    void Execute(CameraCommand command);
    event EventHandler<EventArg<RawEvent>> NewEvent;
}
