/*
 * Translates device-level events into the RawEvent types used by the rest of the pipeline. Convert
 * tests the input against each known device event type in turn and builds the matching raw event,
 * copying the payload fields that type carries. For most connection and transport events, that
 * payload is only the stream-type mask. Inputs of any other type yield null, so callers must
 * handle a null result; a null input throws.
 */
using System;
using Gardalor.IpDevices.Events;
using Gardalor.RealTimeFrameProviding;

public static class RawEventConverter
{
    /// <summary>
    /// The tests run in a fixed order using "as" casts, and the first match returns. A subclass of
    /// an earlier-tested type would therefore be converted by that earlier branch, so new types
    /// must be placed with this order in mind.
    /// </summary>
    public static RawEvent Convert(IpDeviceEvent ipDeviceEvent)
    {
        if (ipDeviceEvent == null)
        {
            throw new ArgumentNullException("ipDeviceEvent");
        }			

        MotionDetectedDeviceEvent motionDetectedDeviceEvent = ipDeviceEvent as MotionDetectedDeviceEvent;
        if (motionDetectedDeviceEvent != null)
        {
            // The device event carries no frame or time, so a new FrameId and the current UTC time
            // are stamped at conversion. The rectangles of moving objects are passed through.
            return new MotionDetectionEvent(new FrameId(), DateTime.UtcNow, motionDetectedDeviceEvent.MotionObjectsRects);
        }

        if (ipDeviceEvent is NoMotionDetectedDeviceEvent)
        {
            return new NoMotionDetectionEvent(new FrameId(), DateTime.UtcNow);
        }

        InputSignalLevelChangedDeviceEvent inputSignalLevelChangedDeviceEvent = ipDeviceEvent as InputSignalLevelChangedDeviceEvent;
        if (inputSignalLevelChangedDeviceEvent != null)
        {
            // The port id and value pass through exactly as the device reported them; no index
            // shift is applied here.
            return new DeviceInputSignalLevelChangedEvent(inputSignalLevelChangedDeviceEvent.PortId, inputSignalLevelChangedDeviceEvent.PortValue);
        }

        OutputSignalLevelChangedDeviceEvent outputSignalLevelChangedDeviceEvent = ipDeviceEvent as OutputSignalLevelChangedDeviceEvent;
        if (outputSignalLevelChangedDeviceEvent != null)
        {
            return new DeviceOutputSignalLevelChangedEvent(outputSignalLevelChangedDeviceEvent.PortId, outputSignalLevelChangedDeviceEvent.PortValue);
        }

        ArchiveEndOfDataDeviceEvent archiveEndOfDataDeviceEvent = ipDeviceEvent as ArchiveEndOfDataDeviceEvent;
        if (archiveEndOfDataDeviceEvent != null)
        {
            // Like most of the connection events below, this one copies only StreamTypesMask from
            // the device event.
            return new DevicelArchiveEndOfDataEvent
            {
                StreamTypesMask = archiveEndOfDataDeviceEvent.StreamTypesMask
            };
        }
		
        NoDataConnectionDeviceEvent noDataConnectionDeviceEvent = ipDeviceEvent as NoDataConnectionDeviceEvent;
        if (noDataConnectionDeviceEvent != null)
        {
            return new DeviceNoDataConnectionEvent
            {
                StreamTypesMask = noDataConnectionDeviceEvent.StreamTypesMask
            };
        }

        HardDiskStatusChangedDeviceEvent hddChangedDeviceEvent = ipDeviceEvent as HardDiskStatusChangedDeviceEvent;
        if (hddChangedDeviceEvent != null)
        {
            // The disk info, disk number and status code are copied positionally into the
            // constructor.
            return new DeviceHardDiskStatusChangedEvent(hddChangedDeviceEvent.DiskInfo, hddChangedDeviceEvent.DiskNumber, hddChangedDeviceEvent.CodeStatus);
        }

        // Doorphone events carry no data, so only the type is mapped.
        if (ipDeviceEvent is DoorphoneCallDeviceEvent)
        {
            return new DeviceDoorphoneCallEvent();
        }

        if (ipDeviceEvent is DoorphoneEndOfCallDeviceEvent)
        {
            return new DeviceDoorphoneEndOfCallEvent();
        }

        ConnectionAttemptDeviceEvent connectionAttemptDeviceEvent = ipDeviceEvent as ConnectionAttemptDeviceEvent;
        if (connectionAttemptDeviceEvent != null)
        {
            return new DeviceConnectionAttemptEvent
            {
                StreamTypesMask = connectionAttemptDeviceEvent.StreamTypesMask
            };
        }

        NextConnectionAttemptWillBeDeviceEvent nextConnectionAttemptWillBeDeviceEvent = ipDeviceEvent as NextConnectionAttemptWillBeDeviceEvent;
        if (nextConnectionAttemptWillBeDeviceEvent != null)
        {
            // DelayMs goes to the constructor while the mask is set by the initializer, so both
            // values survive the conversion.
            return new DeviceNextConnectionAttemptWillBeEvent(nextConnectionAttemptWillBeDeviceEvent.DelayMs)
            {
                StreamTypesMask = nextConnectionAttemptWillBeDeviceEvent.StreamTypesMask
            };
        }

        EstablishedPhysicalConnectionDeviceEvent establishedPhysicalConnectionDeviceEvent = ipDeviceEvent as
            EstablishedPhysicalConnectionDeviceEvent;
        if (establishedPhysicalConnectionDeviceEvent != null)
        {
            return new DeviceEstablishedPhysicalConnectionEvent
            {
                StreamTypesMask = establishedPhysicalConnectionDeviceEvent.StreamTypesMask
            };
        }

        UnauthorizedErrorDeviceEvent unauthorizedErrorDeviceEvent = ipDeviceEvent as UnauthorizedErrorDeviceEvent;
        if (unauthorizedErrorDeviceEvent != null)
        {
            return new DeviceUnauthorizedErrorEvent
            {
                StreamTypesMask = unauthorizedErrorDeviceEvent.StreamTypesMask
            };
        }

        ConnectionAbortedDeviceEvent connectionAbortedDeviceEvent = ipDeviceEvent as ConnectionAbortedDeviceEvent;
        if (connectionAbortedDeviceEvent != null)
        {
            return new DeviceConnectionAbortedEvent
            {
                StreamTypesMask = connectionAbortedDeviceEvent.StreamTypesMask
            };
        }

        ConnectionUnknownErrorDeviceEvent connectionUnknownErrorDeviceEvent = ipDeviceEvent as ConnectionUnknownErrorDeviceEvent;
        if (connectionUnknownErrorDeviceEvent != null)
        {
            return new DeviceConnectionUnknownErrorEvent
            {
                StreamTypesMask = connectionUnknownErrorDeviceEvent.StreamTypesMask
            };
        }

        ReceiveDataUnknownErrorDeviceEvent receiveDataUnknownErrorDeviceEvent = ipDeviceEvent as ReceiveDataUnknownErrorDeviceEvent;
        if (receiveDataUnknownErrorDeviceEvent != null)
        {
            return new DeviceReceiveDataUnknownErrorEvent
            {
                StreamTypesMask = receiveDataUnknownErrorDeviceEvent.StreamTypesMask
            };
        }

        DisconnectingDeviceEvent disconnectingDeviceEvent = ipDeviceEvent as DisconnectingDeviceEvent;
        if (disconnectingDeviceEvent != null)
        {
            return new DeviceDisconnectingEvent
            {
                StreamTypesMask = disconnectingDeviceEvent.StreamTypesMask
            };
        }

        DisconnectingAnalogCameraEvent disconnectingAnalongCameraEvent = ipDeviceEvent as DisconnectingAnalogCameraEvent;
        if (disconnectingAnalongCameraEvent != null)
        {
            // Analog-camera events carry a channel number instead of a stream mask.
            return new DeviceAnalogCameraDisconnectingEvent(disconnectingAnalongCameraEvent.ChannelNum);
        }

        EstablishedConnectionAnalogCameraEvent establishedConnectionAnalogCameraEvent = ipDeviceEvent as EstablishedConnectionAnalogCameraEvent;
        if (establishedConnectionAnalogCameraEvent != null)
        {
            return new DeviceAnalogCameraEstablishedEvent(establishedConnectionAnalogCameraEvent.ChannelNum);
        }

        PacketLostEvent packetLostEvent = ipDeviceEvent as PacketLostEvent;
        if (packetLostEvent != null)
        {
            // The names run the other way here: the device-side type is PacketLostEvent and the
            // raw result is PacketLostDeviceEvent.
            return new PacketLostDeviceEvent {StreamTypesMask = packetLostEvent.StreamTypesMask};
        }

        TemperatureMeasurementDeviceEvent temperatureMeasurementDeviceEvent = ipDeviceEvent as TemperatureMeasurementDeviceEvent;
        if (temperatureMeasurementDeviceEvent != null)
        {
            var ev = new DeviceTemperatureMeasurementEvent(temperatureMeasurementDeviceEvent.Temperatures);
            // A FrameTimeUtc equal to default(DateTime) is treated as absent and leaves EventTime
            // as the constructor set it. Any other value overrides it.
            if (temperatureMeasurementDeviceEvent.FrameTimeUtc != default(DateTime))
            {
                ev.EventTime = temperatureMeasurementDeviceEvent.FrameTimeUtc;
            }

            return ev;
        }
        
        // Unrecognized event types, including any device event type not listed above, return null
        // rather than throwing.
        return null;
    }
}
