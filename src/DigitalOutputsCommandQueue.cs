/*
 * Runs camera commands against a digital-outputs controller through a 16-slot command queue and
 * asks the device for its capabilities as soon as it is constructed. Incoming events are checked
 * for the capabilities reply. When that reply arrives and reports that output-state requests are
 * supported, a query for the output states is sent. Every event is then passed on to the base
 * executor.
 */
using Gardalor;
using Gardalor.IpDevices.Commands;
using Gardalor.IpDevices.IO;
using Gardalor.RealTimeFrameProviding;

public class
        DigitalOutputsCommandQueue :
        CameraCommandExecutorBase
{
    private const int QueueSize
        = 16;

    /// <summary>
    /// Set only between RequestCapabilities and the first capabilities event. While it is false,
    /// OnNewEvent skips the type check entirely.
    /// </summary>
    private bool
        _awaitingCapabilities =
        false;

    public DigitalOutputsCommandQueue(
        IDigitalOutputsController controller)
        : base(new DigitalOutputsCommandExecutor(
            controller),
            new DataQueue<CameraCommand>(
                QueueSize,
                false,
                false))
    {
        RequestCapabilities();
    }

    protected override
        void OnNewEvent(
            RawEvent
                eventObject)
    {
        if (_awaitingCapabilities)
        {
            DigitalOutputsCapabilitiesEvent

                capabilitiesEvent =

                    eventObject as
                    DigitalOutputsCapabilitiesEvent;

            if (capabilitiesEvent != null)
            {
                _awaitingCapabilities =
                    false;

                if (capabilitiesEvent
                    .Capabilities
                    .OutputsStatesRequestSupported)
                ExecuteCommandAsync(
                    new GetOutputsStatesCommand());
            }
        }

        base.OnNewEvent(eventObject);
    }

    // after the connection is established it is necessary to request the states of the outputs
    private void
        RequestCapabilities()
    {
        _awaitingCapabilities = true;

        ExecuteCommandAsync(
            new GetCapabilitiesDigitalOutputCommand());
    }
}
