/*
 * Archive event that records sending an email. It keeps the sender and recipient strings as
 * optional saved fields 0 and 1, and places both in a localized description.
 */
using System;
using System.Runtime.Serialization;

using Gardalor.Archiving;
using Gardalor.Events;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Archiving
{
    [Serializable]
    [EventSaveable(EventSaveMode.Always, LowLevelType = EventTypes.SendEmail, SavingFrequency = EventGenerationFrequency.MostFrequent)]
    [EventNotUseInScenarios]
    [EventTreePath(@"EventTree.Server", @"EventTree.Actions")]
    [EventLocalizedName("UnifiedLog.SendEmailEventName")]
    [GardalorSerializable]
    [System.Runtime.InteropServices.GuidAttribute("701E62E4-0DF8-4F3D-B68C-3004C54BA208")]
    public class SendEmailEvent : RawEvent
    {
        [EventFieldSaveableOrScenariesUsable(FieldID = 0, SpecifySerializationTypeExplicitly = false, SetAsOptional = true)]
        [OptionalField]
        public readonly string AdressFrom;

        [EventFieldSaveableOrScenariesUsable(FieldID = 1, SpecifySerializationTypeExplicitly = false, SetAsOptional = true)]
        [OptionalField]
        public readonly string AdressTo;

        /// <summary>
        /// Stores both strings as given, without any format check.
        /// </summary>
        public SendEmailEvent(string adressFrom, string adressTo)
        {
            this.AdressFrom = adressFrom;
            this.AdressTo = adressTo;
        }

        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            // The sender is format argument 0 and the recipient argument 1; null values format as
            // empty text.
            string description = string.Format(Localization.Strings.UnifiedLog.EventDescriptions.SendEmailEventDescription,
                this.AdressFrom,
                this.AdressTo);

            return new EventTextDescription(description);
        }
    }
}
