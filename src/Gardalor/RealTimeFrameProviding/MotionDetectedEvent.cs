using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// An interval of motion on the channel (MotionEventAggregator): EventTime is its start,
    /// EndMotionTimeUtc its end.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("33506FD5-7316-4C14-95D9-B6972F2868A0")]
    public class MotionDetectedEvent : RawEvent
    {
        public DateTime EndMotionTimeUtc { get; set; }
    }
}
