using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Has the same Guid as DeviceConnectionAttemptEvent, so anything keyed by Guid can mix up
    /// these two events.
    /// </summary>
    [Serializable]
    [Guid("18B353B7-8992-4A08-9EE3-28894CBD56E1")]
    [GardalorSerializable]
    public class DeviceEstablishedPhysicalConnectionEvent : DeviceStreamTypeRelatedEvent
    {
        public DeviceEstablishedPhysicalConnectionEvent()
        {
        }
    }
}
