using System;
using System.Runtime.InteropServices;
using Gardalor.IpDevices.PTZ;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// What a camera's PTZ can do.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [EventNotUseInScenarios]
    [Guid("F783FD2C-0DAC-4CF1-8048-C7D34C1E0CD8")]
    public class PtzCapabilitiesEvent : RawEvent
    {
        public PtzCapabilitiesEvent(PtzCapabilities capabilities)
        {
            Capabilities = capabilities;
        }

        public PtzCapabilities Capabilities { get; private set; }
    }
}
