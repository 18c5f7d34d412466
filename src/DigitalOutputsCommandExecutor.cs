/*
 * Runs digital-output commands against a device controller and reports the results as raw events
 * through NewEvent. The first Execute call reinitializes the controller and caches its
 * capabilities, and later commands rely on that state. Port numbers are 1-based in commands and
 * events but 0-based on the controller.
 */
using System;
using System.Data;
using System.Linq;
using Gardalor;
using Gardalor.IpDevices.Commands;
using Gardalor.IpDevices.IO;
using Gardalor.RealTimeFrameProviding;

internal class DigitalOutputsCommandExecutor : IDisposable, IRawEventSource
{
	private readonly IDigitalOutputsController _controller;
	private bool _initialized;
	private DigitalOutputsCapabilities _capabilities;

	public DigitalOutputsCommandExecutor(IDigitalOutputsController digitalOutputsController)
	{
		if (digitalOutputsController == null)
			throw new ArgumentNullException("digitalOutputsController");

		_controller = digitalOutputsController;
	}

	public void Execute(CameraCommand command)
	{
		// _initialized is set only after both calls succeed. If either call throws, the next
		// Execute retries the initialization.
		if (!_initialized)
		{
			_controller.Reinitialization(); // проинициализируем контроллер
			_capabilities = _controller.GetCapabilities(); // запрашиваем информацию о возможностях контроллера
			_initialized = true;
		}


		if (command is GetCapabilitiesDigitalOutputCommand)
		{
            // запрос информации о возможностях контроллера
			OnNewEvent(new DigitalOutputsCapabilitiesEvent(_capabilities));
		}
		else if (command is SetDigitalOutputCommand)
		{
            // состояние на выход. нумерация портов с 1
			var doCommand = (SetDigitalOutputCommand)command;
			// PortId 3 becomes controller index 2. A PortId of 0 or any negative value is clamped
			// to index 0, so the event then reports port 1.
			var converttedOutputId = doCommand.PortId - 1;
		    if (converttedOutputId < 0)
		    {
		        converttedOutputId = 0;
		    }

			_controller.SetOutput(converttedOutputId, doCommand.Value);

		    OnNewEvent(new DeviceOutputSignalLevelChangedEvent(converttedOutputId + 1, doCommand.Value != 0));
		}
		else if (command is SetDigitalPulsesCommand && _controller.GetCapabilities().ImpulseModeSupports)
		{
            // параметры импульса
			var doCommand = (SetDigitalPulsesCommand)command;
			_controller.SetOutput(doCommand.PortId - 1, doCommand.Pulses);
		}
		else if (command is GetOutputsStatesCommand)
		{
			// запрос состояния всех выходов (контроллер нумерует порты с 0, в событиях нумерация с 1)
			if (!_controller.GetCapabilities().OutputsStatesRequestSupported)
			{
		        throw new NotSupportedException("GetoutPutSStatescommand command is not supported");
			}

			var outputsStates = _controller.GetOutputsStates();
		    if (outputsStates == null)
		    {
		        throw new NoNullAllowedException("outputsStates");
		    }

		    // Max throws on an empty list. Every index from 0 up to the highest reported one gets
		    // an event, and gaps are reported as off. For example, states at indices 0 and 2 yield
		    // events for port 1, port 2 (false) and port 3.
		    var maxPortIndex = outputsStates.Max(outputState => outputState.Index);
		    for (int portIndex = 0; portIndex <= maxPortIndex; portIndex++)
		    {
		        var dPort = outputsStates.FirstOrDefault(p => p.Index == portIndex);
		        int portId = portIndex + 1;
		        bool value = false;
		        if (dPort != null) value = dPort.Value != 0;

		        OnNewEvent(new DeviceOutputSignalLevelChangedEvent(portId, value));
		    }
		}
		else
		{
			// Reached for unknown command types, and also for a pulses command when the
			// controller's freshly queried capabilities report no impulse mode support.
			throw new NotSupportedException(string.Format("Unknown team type {0}", command.GetType().FullName));
		}
	}

	public void Dispose()
	{
		_controller.CleanUp();
	}

	protected void OnNewEvent(RawEvent eventObj)
	{
		var handler = NewEvent;
		if (handler != null)
			handler(this, new EventArg<RawEvent>(eventObj));
	}
    
	public event EventHandler<EventArg<RawEvent>> NewEvent;
}
