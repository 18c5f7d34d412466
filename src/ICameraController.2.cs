/*
 * Disposable camera contract that executes commands and raises events carrying raw events.
 */
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using System;

public interface ICameraController : IDisposable
{
    void Execute(CameraCommand command);

    event EventHandler<EventArg<RawEvent>> NewEvent;
}
