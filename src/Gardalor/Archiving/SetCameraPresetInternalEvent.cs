/*
 * Archive event that records moving a camera to a preset. It keeps the preset index as optional
 * saved field 0 and prints it in a localized description.
 */
using System;
using System.Runtime.Serialization;

using Gardalor.Events;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Archiving
{
    [Serializable]
    [EventSaveable(EventSaveMode.Always, LowLevelType = EventTypes.SetCameraPreset, SavingFrequency = EventGenerationFrequency.MostFrequent)]
    [EventNotUseInScenarios]
    [EventTreePath(@"EventTree.Device", @"EventTree.Control")]
    [EventLocalizedName("UnifiedLog.SetCameraPresetEventName")]
    [GardalorSerializable]
    [System.Runtime.InteropServices.GuidAttribute("92C21609-EBDA-4C29-A284-91D7E736433A")]
    public class SetCameraPresetInternalEvent : RawEvent
    {
        /// <summary>
        /// Saved field 0; no range is checked on the index here.
        /// </summary>
        [EventFieldSaveableOrScenariesUsable(FieldID = 0, SpecifySerializationTypeExplicitly = false, SetAsOptional = true)]
        [OptionalField]
        public readonly int PresetIndex;

        public SetCameraPresetInternalEvent(int presetIndex)
        {
            this.PresetIndex = presetIndex;
        }

        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            // The index is inserted as format argument 0 exactly as stored, with no offset
            // applied.
            string description = string.Format(Localization.Strings.UnifiedLog.EventDescriptions.SetCameraPresetInternalDescription,
                this.PresetIndex);

            return new EventTextDescription(description);
        }
    }
}
