/*
 * Adds nothing to DeviceStreamTypeRelatedEvent except its own type and fixed Guid, which are all
 * that identify it to receivers.
 */
using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [Guid("E6CEF74A-BA38-443F-A9ED-5A6F2340AC1C")]
    [GardalorSerializable]
    public class DeviceEstablishedPhysicalConnectionEvent : DeviceStreamTypeRelatedEvent
    {
        public DeviceEstablishedPhysicalConnectionEvent()
        {
        }
    }
}
