/*
 * Declares an event type with no fields of its own, built on RawEvent. Its attributes mark it as
 * saved continuously under the key "disablerecord" at four times per minute and keep it out of
 * scenarios. They also place it under the server and archive event groups and give it a fixed
 * Guid.
 */
using System;

namespace Gardalor
{
    namespace Archiving
    {
        [Serializable, RealTimeFrameProviding.EventNotUseInScenarios,
            RealTimeFrameProviding.EventSaveable(RealTimeFrameProviding.EventSaveMode.Continuous, "disablerecord", RealTimeFrameProviding.EventGenerationFrequency.FourTimesPerMinute),
            GardalorSerializable, RealTimeFrameProviding.EventLocalizedName("UnifiedLog.EventNames.DisableRecordEventName"),
            RealTimeFrameProviding.EventTreePath(new string[] { "UnifiedLog.GroupingEvents.ServerEventTreePath", "UnifiedLog.GroupingEvents.ArchiveEventTreePath" }),
            System.Runtime.InteropServices.Guid("9E3EA86D-28F7-481D-8271-B97DF836CA9A")]
        public class DisableRecordEvent : RealTimeFrameProviding.RawEvent
        {

            // Ignores the converter and returns the same localized description for every instance.
            public override Events.EventTextDescription GetDescription(RealTimeFrameProviding.IToStringConverter converter)
            {
                return new Events.EventTextDescription(Localization.Strings.UnifiedLog.EventDescriptions.DisableRecordDescription);
            }

        }


    }
}
