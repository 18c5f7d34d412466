/*
 * Wraps a DigitalOutputsCapabilities object in a serializable raw event. The constructor's caps
 * argument becomes the readonly Capabilities field, which is never reassigned.
 */
using System;
using Gardalor.IpDevices.IO;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [GardalorSerializable]
    public class DigitalOutputsCapabilitiesEvent : RawEvent
    {
        public readonly DigitalOutputsCapabilities Capabilities;

        public DigitalOutputsCapabilitiesEvent(DigitalOutputsCapabilities caps)
        {
            this.Capabilities = caps;
        }
    }
}
