/*
 * Defines a user alarm event with no data of its own beyond RawEvent. Its attributes give a Guid,
 * a localized-name key, a user-actions tree path and the save key "useralarm", and they mark it
 * for alarm generation and recording by default.
 */
using System;
using System.Runtime.InteropServices;

using Gardalor.Events;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Событие - какое-то сообщение
    /// </summary>
    [Serializable]
    [Guid("8B5110F3-57D9-48F5-B3A2-EC698C9CFF8D")]
    [EventGeneratesAlarmByDefault]
    [EventEnableRecordingByDefault]
    [EventLocalizedName("Common.RealTimeFrameProviding.SystemEventClasses.UserAlarmEventName")]
    [EventTreePath("EventTree.User", "EventTree.Actions")]
    [EventSaveable(EventSaveMode.Opened, "useralarm", EventGenerationFrequency.Normal)]
    [EventIsUsedInHttpApi]
    [GardalorSerializable]
    public class UserAlarmEvent : RawEvent
    {
        /// <summary>
        /// Получить описание события в виде текста
        /// </summary>
        /// <returns>Описание события в текстовом виде</returns>
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            // The description is one fixed localized string, taken through the full Localization
            // namespace path. Event data does not change it.
            return new EventTextDescription(Localization.Strings.UnifiedLog.EventDescriptions.UserAlarmDescription);
        }
    }
}
