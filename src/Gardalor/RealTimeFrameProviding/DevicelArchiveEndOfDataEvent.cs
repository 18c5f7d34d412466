/*
 * Event derived from DeviceStreamTypeRelatedEvent with an empty constructor and no fields; its
 * type and fixed Guid alone carry meaning.
 */
using System;
using System.Runtime.InteropServices;
namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [Guid("E4A3FB89-6F21-4577-8229-04F7A7090CE0")]
    [GardalorSerializable]
    public class DevicelArchiveEndOfDataEvent : DeviceStreamTypeRelatedEvent
    {
        public DevicelArchiveEndOfDataEvent()
        {
        }
    }
}
