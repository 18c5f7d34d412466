using System;
using System.Runtime.InteropServices;
using Gardalor.IpDevices.PTZ;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The PTZ tour a camera runs now; Guid.Empty when none.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [EventNotUseInScenarios]
    [Guid("DA26E80A-3ADF-47A0-B52A-990D28A9D43B")]
    public class PtzTourStateEvent : RawEvent
    {
        public PtzTourStateEvent(Guid tourId)
        {
            TourId = tourId;
        }

        public Guid TourId { get; private set; }
    }
}
