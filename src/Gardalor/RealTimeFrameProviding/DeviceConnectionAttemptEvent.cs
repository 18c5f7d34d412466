using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Carries this type's Guid, which is also declared on
    /// DeviceEstablishedPhysicalConnectionEvent, so any lookup by Guid cannot tell the two apart.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("18B353B7-8992-4A08-9EE3-28894CBD56E1")]
    public class DeviceConnectionAttemptEvent : DeviceStreamTypeRelatedEvent
    {
        public DeviceConnectionAttemptEvent() 
        {
        }
    }
}
