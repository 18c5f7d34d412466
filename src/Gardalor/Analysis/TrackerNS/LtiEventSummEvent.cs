/*
 * Event payload that counts alarms between a first and an end time; its attributes mark it as not
 * saved and as high-frequency.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Analysis.TrackerNS
{
    [Serializable, Guid("3DCFE220-18A3-424B-8AA5-495533F81598")]
    [EventSaveable(EventSaveMode.NotSave, "LTISumm", EventGenerationFrequency.High)]
    public class LtiEventSummEvent : RawEvent
    {
        [EventFieldSaveableOrScenariesUsable(0, false)]
        public Int64 AlarmCount = 0;

        [EventFieldSaveableOrScenariesUsable(1, false)]
        public DateTime FirstTime = DateTime.MinValue;

        [EventFieldSaveableOrScenariesUsable(2, false)]
        public DateTime EndTime = DateTime.MinValue;

        /// <summary>
        /// Example: FirstTime 10:00:00 and EndTime 10:00:05 give 5 seconds; both still at MinValue
        /// give zero.
        /// </summary>
        public TimeSpan DeltaTime => EndTime - FirstTime;
    }

}
