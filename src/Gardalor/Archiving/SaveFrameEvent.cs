/*
 * Archive event that records saving a frame to a path. It keeps the path as optional saved field 0
 * and places it in a localized description.
 */
using System;
using System.Runtime.Serialization;

using Gardalor.Archiving;
using Gardalor.Events;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Archiving
{
    [Serializable]
    [EventNotUseInScenarios]
    [EventSaveable(EventSaveMode.Always, LowLevelType = EventTypes.SaveFrame, SavingFrequency = EventGenerationFrequency.MostFrequent)]
    [EventTreePath(@"EventTree.Server", @"EventTree.Actions")]
    [EventLocalizedName("UnifiedLog.SaveFrameEventName")]
    [GardalorSerializable]
    [System.Runtime.InteropServices.GuidAttribute("79360B58-E0BC-400A-B485-7C73E9354407")]
    public class SaveFrameEvent : RawEvent
    {
        [EventFieldSaveableOrScenariesUsable(FieldID = 0, SpecifySerializationTypeExplicitly = false, SetAsOptional = true)]
        [OptionalField]
        public readonly string PathToSave;

        /// <summary>
        /// Stores the path as given; nothing checks it for null or empty.
        /// </summary>
        public SaveFrameEvent(string pathToSave)
        {
            this.PathToSave = pathToSave;
        }

        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            // A null path formats as empty text in the description.
            string description = string.Format(Localization.Strings.UnifiedLog.EventDescriptions.SaveFrameDescription, this.PathToSave);

            return new EventTextDescription(description);
        }
    }
}
