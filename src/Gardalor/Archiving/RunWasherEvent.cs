/*
 * Archive event with no fields that records a washer run on a device; its description is a fixed
 * localized text.
 */
using System;

using Gardalor.Archiving;
using Gardalor.Events;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Archiving
{
    [Serializable]
    [EventSaveable(EventSaveMode.Always, LowLevelType = EventTypes.RunWasher, SavingFrequency = EventGenerationFrequency.MostFrequent)]
    [EventNotUseInScenarios]
    [EventTreePath(@"EventTree.Device", @"EventTree.Control")]
    [EventLocalizedName("UnifiedLog.RunWasherEventName")]
    [GardalorSerializable]
    [System.Runtime.InteropServices.GuidAttribute("2D216836-A630-471E-ABD5-66934D9642D7")]
    public class RunWasherEvent : RawEvent
    {
        /// <summary>
        /// Ignores the converter and returns the localized washer text with no values inserted.
        /// </summary>
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            return new EventTextDescription(Localization.Strings.UnifiedLog.EventDescriptions.RunWasherDescription);
        }
    }
}
