/*
 * Defines two activity-monitoring events. One carries a zone's rectangle, id and activity value
 * for drawing; the other carries a zone id and an activity state as a saveable report. Both keep
 * activity as an int.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using Gardalor.Analysis.ActivityMonitoring;
using Gardalor.Events;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Analysis.ActivityMonitoring
{
	// Данные, которые отправляются в видеомониторщик для отрисовки зоны
    [Serializable]
    [Guid("DB23D00F-CE8F-59A4-B7A2-D9C2651515E3")]
    [EventNotUseInScenarios]
    public class ActivityMonitoringVisualisatorEvent : ActivityMonitoringBaseEvent
    {
        /// <summary>
        /// Holds the integer passed by the caller unchanged; no conversion happens here.
        /// </summary>
        public int ZoneActivity;

        public ActivityMonitoringVisualisatorEvent(Rect zoneFrame, Guid zoneId, int zoneActivity)
            : base(zoneFrame, zoneId)
        {
            ZoneActivity = zoneActivity;
        }
    }

    // Данные, которые отправляются в видномониторщик для отрисовки статуса зоны
    [Serializable]
    [Guid("CB23D00F-BE8F-49A4-A7A2-D9C2651515E3")]
    [EventSaveable(EventSaveMode.Medium, "ActivityMonitoringProcess", EventGenerationFrequency.Rare)]
    [EventNotUseInScenarios]
    public class ActivityMonitoringReportEvent : RawEvent
    {
        [EventFieldSaveableOrScenariesUsable(order: 0, useInDataBaseAssociatedField: false)]
        public Guid ZoneId;

        [EventFieldSaveableOrScenariesUsable(order: 1, useInDataBaseAssociatedField: false)]
        public int ZoneActivity;

        /// <summary>
        /// Takes the Activity enum and stores its numeric value, so this event and the drawing
        /// event both expose activity as a plain int.
        /// </summary>
        public ActivityMonitoringReportEvent(Guid zoneId, Activity zoneActivity)
        {
            ZoneId = zoneId;
            // The cast keeps the enum's numeric value, not its name.
            ZoneActivity = (int)zoneActivity;
        }
    }
}
