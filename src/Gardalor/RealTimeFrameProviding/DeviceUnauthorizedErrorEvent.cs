/*
 * Adds no data to DeviceStreamTypeRelatedEvent; only its distinct type and fixed Guid identify
 * this event to anything receiving it.
 */
using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [Guid("0E40D843-21B3-4891-B08A-314FEA93BB0E")]
    [GardalorSerializable]
    public class DeviceUnauthorizedErrorEvent : DeviceStreamTypeRelatedEvent
    {
        public DeviceUnauthorizedErrorEvent() 
        {
        }
    }
}
