/*
 * Archive event with no fields that records an autofocus command to a device; its description is a
 * fixed localized text.
 */
using System;

using Gardalor.Archiving;
using Gardalor.Events;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Archiving
{
    [Serializable]
    [EventSaveable(EventSaveMode.Always, LowLevelType = EventTypes.SetAutoFocus, SavingFrequency = EventGenerationFrequency.MostFrequent)]
    [EventNotUseInScenarios]
    [EventTreePath(@"EventTree.Device", @"EventTree.Control")]
    [EventLocalizedName("UnifiedLog.SetAutoFocusEventName")]
    [GardalorSerializable]
    [System.Runtime.InteropServices.GuidAttribute("EE207D01-DF7C-4BAB-A729-678E6E055ED4")]
    public class SetAutoFocusEvent : RawEvent
    {
        /// <summary>
        /// Ignores the converter and returns the localized autofocus text with no values inserted.
        /// </summary>
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            return new EventTextDescription(Localization.Strings.UnifiedLog.EventDescriptions.SetAutoFocusDescription);
        }
    }
}
