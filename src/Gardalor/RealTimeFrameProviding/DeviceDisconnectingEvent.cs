/*
 * Event derived from DeviceStreamTypeRelatedEvent with an empty constructor and no fields of its
 * own; only its type and Guid matter.
 */
using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [GardalorSerializable]
    [Guid("B2E2B3AA-8B56-4E30-8DC2-44D38056D06C")]
    public class DeviceDisconnectingEvent : DeviceStreamTypeRelatedEvent
    {
        public DeviceDisconnectingEvent() 
        {
        }
    }
}
