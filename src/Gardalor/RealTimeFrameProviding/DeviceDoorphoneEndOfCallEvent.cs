/*
 * Serializable raw event with no payload, told apart from others only by its type and Guid.
 */
using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [Guid("A5661F49-802A-4C4C-9931-B9D8346A3618")]
    [GardalorSerializable]
    public class DeviceDoorphoneEndOfCallEvent : RawEvent
    {
        public DeviceDoorphoneEndOfCallEvent() { }
    }
}
