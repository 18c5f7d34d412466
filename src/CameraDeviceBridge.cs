/*
 * Holds at most one PTZ tour controller and one digital-outputs command queue for a camera, and
 * sends each incoming command to one of them based on its base type. Replacing or clearing either
 * one detaches OnNewEvent from the old instance and disposes it before any new one is attached, so
 * only the current controllers feed events in. Those events are wrapped as channel events and
 * forwarded to an event receiver that is held only through a weak reference. Dispose releases both
 * controllers once.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Config;
using Gardalor.IpDevices.Commands;
using Gardalor.IpDevices.IO;
using Gardalor.IpDevices.PTZ;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Tour;

/// <summary>
/// Утилитный класс, инкапсулирует в себе PTZ и DIO
/// </summary>
public class CameraDeviceBridge:IDisposable
{
	    

    /// <summary>
    /// Обработчик входящих событий
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="eventArg"></param>
    private void OnNewEvent(object sender, EventArg<RawEvent> eventArg)
    {
        // The receiver is read once into a local because the weak reference can lose its target at
        // any moment. If the receiver has been collected, the event is dropped.
        var receiver = this.EventReceiver;
        if (receiver != null)
        {
            var chevent = CoreEvent.CreateChannelEvent(receiver.ChannelId, eventArg.Value
                , SystemInitiatorTypes.Empty.GetInitiator(), EventCategories.None);

            receiver.FireEvent(new NewChannelEventEventArgs(chevent,_sourceId));
        }
    }

    /// <summary>
    /// Created once per bridge and sent with every event it forwards, so all events from one
    /// instance share this value.
    /// </summary>
    private readonly Guid _sourceId = Guid.NewGuid();

    public PtzTourController PtzController
    {
        get { return _ptzTourController; }
    }

    public DigitalOutputsCommandQueue DigitalOutputs
    {
        get { return _digitalOutputsQueue; }
    }

    public void ExecuteCommandAsync(CameraCommand command)
    {
        // Commands that are neither PTZ nor digital-output commands are ignored without error, as
        // are commands whose target controller is not set.
        if (command is PtzCommand && _ptzTourController!=null)
        {
            _ptzTourController.ExecuteCommandAsync(command);
        }
        else if (command is DigitalOutputsCommand && _digitalOutputsQueue != null)
        {
            _digitalOutputsQueue.ExecuteCommandAsync(command);
        }
    }

    public void SetPtzController(IPtzController ptzController, List<PtzTour> tours,
       Dictionary<StreamTypes, CameraStreamSettings> streamsSettings)
    {
        if (ptzController != null)
        {
            // The old controller is unsubscribed so it can no longer raise events through this
            // bridge, and then disposed.
            if (_ptzTourController != null)
            {
                _ptzTourController.NewEvent -= OnNewEvent;
                _ptzTourController.Dispose();
            }

            // The tours and stream settings go only to the new controller; the bridge itself keeps
            // no reference to them.
            _ptzTourController = new PtzTourController(ptzController, tours, streamsSettings);
            _ptzTourController.NewEvent += OnNewEvent;
        }
        else
        {
            // Clearing unsubscribes and disposes the old controller.
            if (_ptzTourController != null)
            {
                _ptzTourController.NewEvent -= OnNewEvent;
                _ptzTourController.Dispose();
            }
            _ptzTourController = null;
        }
    }

    public void SetDigitalOutputsController(IDigitalOutputsController newDioController)
    {
        if (newDioController != null)
        {
            if (_digitalOutputsQueue != null)
            {
                _digitalOutputsQueue.NewEvent -= OnNewEvent;
                _digitalOutputsQueue.Dispose();
            }

            // Follows the same replace-or-clear rule as SetPtzController: the old queue stops
            // feeding OnNewEvent and is disposed before the new one is wired in.
            _digitalOutputsQueue = new DigitalOutputsCommandQueue(newDioController);
            _digitalOutputsQueue.NewEvent += OnNewEvent;
        }
        else
        {
            if (_digitalOutputsQueue != null)
            {
                _digitalOutputsQueue.NewEvent -= OnNewEvent;
                _digitalOutputsQueue.Dispose();
            }
            _digitalOutputsQueue = null;
        }
    }



    public EventReceiver EventReceiver
    {
        get { return _eventReceiverReference.Target as EventReceiver; }
        // Only a weak reference is stored, so setting the receiver does not keep it alive. The
        // getter yields null once the receiver has been collected.
        set { _eventReceiverReference = new WeakReference(value); }
    }

    private WeakReference _eventReceiverReference;


    private PtzTourController _ptzTourController;
    private DigitalOutputsCommandQueue _digitalOutputsQueue;
    private bool _disposed;

    public void Dispose()
    {
        // This flag turns repeated Dispose calls into no-ops.
        if (_disposed)
        {
            return;
        }

        _disposed = true;


        // Each controller is disposed in its own try block. A failure in the PTZ controller is
        // logged and does not stop the digital outputs from being released.
        try
        {
            if (_ptzTourController != null)
            {
                _ptzTourController.Dispose();
            }
        }
        catch (Exception e)
        {
            LogHost.LogException(e, "PTZ controller liberation error");
        }

        try
        {
            if (_digitalOutputsQueue != null)
            {
                _digitalOutputsQueue.Dispose();
            }
        }
        catch (Exception e)
        {
            LogHost.LogException(e, "DigitaloutPuts Controller Liberation Error");
        }

        GC.SuppressFinalize(this);
    }
}
