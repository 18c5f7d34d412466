/*
 * Archive event that records enabling recording for a set time, given in milliseconds. Its
 * description splits that interval into hours, minutes and seconds and joins the matching
 * localized texts.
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
    [EventSaveable(EventSaveMode.Always, LowLevelType = EventTypes.EnableRecord, SavingFrequency = EventGenerationFrequency.MostFrequent)]
    [EventTreePath(@"EventTree.Server", @"EventTree.Archive")]
    [EventLocalizedName("UnifiedLog.EnableRecordEventName")]
    [GardalorSerializable]
    [System.Runtime.InteropServices.GuidAttribute("BBDFBBC0-1909-4560-936B-5444CE6BCBBF")]
    public class EnableRecordEvent : RawEvent
    {
        /// <summary>
        /// Время записи после сохранения события в миллисекундах.
        /// </summary>
        [EventFieldSaveableOrScenariesUsable(FieldID = 0, SpecifySerializationTypeExplicitly = false, SetAsOptional = true)]
        [OptionalField]
        public readonly int TimeIntervalMs;

        public EnableRecordEvent(int timeIntervalMs)
        {
            this.TimeIntervalMs = timeIntervalMs;
        }

        public override EventTextDescription GetDescription(IToStringConverter converter)
        {

            // Integer division drops leftover milliseconds. For example, 3725000 ms gives sec
            // 3725, min 62, hour 1, s 5 and m 2.
            var sec = this.TimeIntervalMs / 1000;
            var min = sec / 60;
            var hour = min / 60;
            var s = sec % 60;
            var m = min % 60;

            var description = string.Empty;



            description += Localization.Strings.UnifiedLog.EventDescriptions.EnableRecordDescription;

            // Hours are added only when nonzero and minutes whenever the total reaches one minute;
            // seconds are always added. So 3600000 ms adds the hour, minute and second parts with
            // the values 1, 0 and 0.
            if (hour > 0)
            {
                description += string.Format(Localization.Strings.UnifiedLog.EventDescriptions.EnableRecordHoursDescription, hour);
            }
            if (min > 0)
            {
                description += string.Format(Localization.Strings.UnifiedLog.EventDescriptions.EnableRecordMinutesDescription, m);
            }
            description += string.Format(Localization.Strings.UnifiedLog.EventDescriptions.EnableRecordSecondsDescription, s);

            return new EventTextDescription(description);
        }
    }
}
