/*
 * Archive event that records running an external application. It stores the path and the arguments
 * as optional saved fields 0 and 1, and puts both into a localized description.
 */
using System;
using System.Runtime.Serialization;

using Gardalor.Archiving;
using Gardalor.Events;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Archiving
{
    [Serializable]
    [EventSaveable(EventSaveMode.Always, LowLevelType = EventTypes.RunExternalApp, SavingFrequency = EventGenerationFrequency.MostFrequent)]
    [EventNotUseInScenarios]
    [EventTreePath(@"EventTree.Server", @"EventTree.Actions")]
    [EventLocalizedName("UnifiedLog.RunExternalApplicationEventName")]
    [GardalorSerializable]
    [System.Runtime.InteropServices.GuidAttribute("90F1C27D-72AC-4966-9A5C-0506EB589357")]
    public class RunExternalApplicationEvent : RawEvent
    {
        /// <summary>
        /// Saved field 0; the arguments use field 1.
        /// </summary>
        [EventFieldSaveableOrScenariesUsable(FieldID = 0, SpecifySerializationTypeExplicitly = false, SetAsOptional = true)]
        [OptionalField]
        public readonly string AppPath;

        [EventFieldSaveableOrScenariesUsable(FieldID = 1, SpecifySerializationTypeExplicitly = false, SetAsOptional = true)]
        [OptionalField]
        public readonly string AppArguments;

        public RunExternalApplicationEvent(string appPath, string appArguments)
        {
            this.AppPath = appPath;
            this.AppArguments = appArguments;
        }

        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            // Both values are wrapped in double quotes before insertion, so a null path or
            // argument string appears as an empty pair of quotes.
            string description = string.Format(Localization.Strings.UnifiedLog.EventDescriptions.RunExternalApplicationDescription,
                string.Format("\"{0}\"", this.AppPath), string.Format("\"{0}\"", this.AppArguments));

            return new EventTextDescription(description);
        }
    }
}
