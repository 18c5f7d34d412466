/*
 * Sends camera commands through Execute and publishes raw events through the NewEvent event; it is
 * disposable.
 */
#region

using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

#endregion

public interface ICameraCommandChannel : IDisposable
{
    void Execute(CameraCommand command);
    event EventHandler<EventArg<RawEvent>> NewEvent;
}
