/*
 * Event derived from DeviceStreamTypeRelatedEvent that adds no data; its distinct type and fixed
 * Guid alone identify it.
 */
using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [GardalorSerializable]
    [Guid("3BE55972-FB4A-45F4-95D4-37186699CD9B")]
    public class DeviceConnectionUnknownErrorEvent : DeviceStreamTypeRelatedEvent
    {
        public DeviceConnectionUnknownErrorEvent() 
        {
        }
    }
}
