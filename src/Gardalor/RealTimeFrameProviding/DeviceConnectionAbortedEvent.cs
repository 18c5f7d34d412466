/*
 * Event derived from DeviceStreamTypeRelatedEvent with no fields of its own; its type and fixed
 * Guid alone identify it.
 */
using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [Guid("225C7293-345F-42C7-A511-643A34356C93")]
    [GardalorSerializable]
    public class DeviceConnectionAbortedEvent : DeviceStreamTypeRelatedEvent
    {
        public DeviceConnectionAbortedEvent() 
        {
        }
    }
}
