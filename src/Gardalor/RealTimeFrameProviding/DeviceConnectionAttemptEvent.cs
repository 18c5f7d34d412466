/*
 * Adds no fields to DeviceStreamTypeRelatedEvent; receivers tell it apart only by its type and its
 * fixed Guid.
 */
using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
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
