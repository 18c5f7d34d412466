/*
 * Event derived from DeviceStreamTypeRelatedEvent with no fields of its own; its type and fixed
 * Guid alone distinguish it from others.
 */
using System;
using System.Runtime.InteropServices;
namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [Guid("D477BAD4-85D9-47B8-BCBA-1DEC0BD2B06E")]
    [GardalorSerializable]
    public class DeviceReceiveDataUnknownErrorEvent : DeviceStreamTypeRelatedEvent
    {
        public DeviceReceiveDataUnknownErrorEvent()
        {
        }
    }
}
