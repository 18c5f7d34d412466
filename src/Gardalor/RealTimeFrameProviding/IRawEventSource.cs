using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Carries out a device's camera commands (PTZ, digital outputs) and raises the events they
    /// give (CameraCommandExecutorBase runs it on its command queues).
    /// </summary>
    public interface IRawEventSource : IDisposable
    {
        event EventHandler<EventArg<RawEvent>> NewEvent;

        void Execute(CameraCommand command);
    }
}
