/*
 * Archive event that records sending an SMS. It keeps the phone number as optional saved field 0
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
    [EventSaveable(EventSaveMode.Always, LowLevelType = EventTypes.SendSms, SavingFrequency = EventGenerationFrequency.MostFrequent)]
    [EventNotUseInScenarios]
    [EventTreePath(@"EventTree.Server", @"EventTree.Actions")]
    [EventLocalizedName("UnifiedLog.SendSMSEventName")]
    [GardalorSerializable]
    [System.Runtime.InteropServices.GuidAttribute("2D0B5D15-556F-4328-B215-034D069B68AB")]
    public class SendSmsEvent : RawEvent
    {
        [EventFieldSaveableOrScenariesUsable(FieldID = 0, SpecifySerializationTypeExplicitly = false, SetAsOptional = true)]
        [OptionalField]
        public readonly string PhoneNumber;

        /// <summary>
        /// Stores the number as given, without checking its format.
        /// </summary>
        public SendSmsEvent(string phoneNumber)
        {
            this.PhoneNumber = phoneNumber;
        }

        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            // A null number formats as empty text in the description.
            string description = string.Format(Localization.Strings.UnifiedLog.EventDescriptions.SendSmsDescription, this.PhoneNumber);

            return new EventTextDescription(description);
        }
    }
}
