/*
 * Declares an event type built on RawEvent. Its attributes save it continuously under the key
 * "gohomeptz" at four times per minute and keep it out of scenarios. They also file it under the
 * device and control event groups, with a fixed Guid.
 */
using System;

namespace Gardalor
{
    namespace Archiving
    {
        [Serializable, RealTimeFrameProviding.EventSaveable(RealTimeFrameProviding.EventSaveMode.Continuous, "gohomeptz", RealTimeFrameProviding.EventGenerationFrequency.FourTimesPerMinute), RealTimeFrameProviding.EventNotUseInScenarios, System.Runtime.InteropServices.Guid("F56085E3-1106-4F1F-950C-C3CD5CE7656A"), RealTimeFrameProviding.EventTreePath(new string[] { "UnifiedLog.GroupingEvents.DeviceEventTreePath", "UnifiedLog.GroupingEvents.ControlEventTreePath" }), GardalorSerializable, RealTimeFrameProviding.EventLocalizedName("UnifiedLog.EventNames.GoHomePtzEventName")]
        public class GoHomePtzEvent : RealTimeFrameProviding.RawEvent
        {

            // Ignores the converter and returns one fixed localized description.
            public override Events.EventTextDescription GetDescription(RealTimeFrameProviding.IToStringConverter converter)
            {
                return new Events.EventTextDescription(Localization.Strings.UnifiedLog.EventDescriptions.GoHomePtzDescription);
            }

        }
    }
}
