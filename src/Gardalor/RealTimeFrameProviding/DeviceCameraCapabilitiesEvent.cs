/*
 * Carries a DeviceCapabilities object in a serializable raw event tagged with a fixed Guid. The
 * readonly field is set once by the constructor and never reassigned.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor.IpDevices;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [GardalorSerializable]
    [Guid("1DFA3F48-51C4-4B2C-AD3C-421EC11A8D92")]
    public class DeviceCameraCapabilitiesEvent : RawEvent
    {
        public readonly DeviceCapabilities DeviceCapabilities;
        public DeviceCameraCapabilitiesEvent(DeviceCapabilities deviceCapabilities)
        {
            DeviceCapabilities = deviceCapabilities;
        }
    }
}
