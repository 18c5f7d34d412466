/*
 * Defines an integration event with a fixed localized name and description. Its attributes save it
 * to the log, expose it through the HTTP API and turn recording off by default.
 */
namespace Gardalor.RealTimeFrameProviding
{
    using System;
    using System.Runtime.InteropServices;

    using Gardalor.Events;

    using Localization;

    [Guid("DBE57238-714C-4739-9612-E646CCBBFBFE")]
    [EventTreePath("EventTree.Integrations")]
    [EventLocalizedName("Common.RealTimeFrameProviding.SystemEventClasses.ExternalAlarmEventEnd")]
    [EventSaveable(EventSaveMode.AddToLog, "externalalarmend")]
    [EventIsUsedInHttpApiAttribute]
    [EventDisableRecordingByDefault]
    [Serializable]
    [GardalorSerializable]
    public class ExternalAlarmEndEvent : RawEvent
    {
        /// <summary>
        /// The converter is unused, and the text never depends on the event's data.
        /// </summary>
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            return new EventTextDescription(Strings.UnifiedLog.EventDescriptions.ExternalAlarmEndDescription);
        }
    }
}
