/*
 * Defines an integration event that is saved to the log and used in the HTTP API. By default it
 * enables recording and raises an alarm. Its description appends the event's comment when one is
 * present.
 */
namespace Gardalor.RealTimeFrameProviding
{
    using System;
    using System.Runtime.InteropServices;

    using Events;

    using Localization;

    [Guid("D66F22BE-99F6-46F9-8932-032DA348117D")]
    [EventTreePath("EventTree.Integrations")]
    [EventLocalizedName("Common.RealTimeFrameProviding.SystemEventClasses.ExternalAlarmEventStart")]
    [EventSaveable(EventSaveMode.AddToLog, "externalalarmstart")]
    [EventIsUsedInHttpApiAttribute]
    [EventEnableRecordingByDefault]
    [EventGeneratesAlarmByDefault]
    [Serializable]
    [GardalorSerializable]
    public class ExternalAlarmStartEvent : RawEvent
    {
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            var description = Strings.UnifiedLog.EventDescriptions.ExternalAlarmStartDescription;
            // A null or empty Comment leaves the fixed text unchanged. Otherwise a comment such as
            // "Gate 3" yields the fixed text followed by ". Gate 3".
            if (!string.IsNullOrEmpty(Comment))
            {
                description = $"{description}. {Comment}";
            }

            return new EventTextDescription(description);
        }
    }
}
