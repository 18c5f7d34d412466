/*
 * Helpers for channel event type flags. One method ORs several flags into one value. The other
 * decides whether a core event fits a set of flags: All accepts any event, Alarm accepts
 * alarm-category events, and UnifiedLog accepts events whose registered description saves them to
 * the unified log.
 */
using System.Linq;
using Gardalor;

namespace Gardalor.RealTimeFrameProviding
{
    public class ChannelEventTypesHelper
    {
        public static ChannelEventTypes GetCombinedValue(params ChannelEventTypes[] array)
        {
            // Starts from None and ORs in each element, so an empty array gives None, and Alarm
            // with UnifiedLog gives Alarm | UnifiedLog.
            return array.Aggregate(ChannelEventTypes.None, (current, channelEventType) => current | channelEventType);
        }

        public static bool IsEventSuitable(CoreEvent coreEvent, ChannelEventTypes channelEventTypes)
        {
            if (channelEventTypes.HasFlag(ChannelEventTypes.All))
                return true;

            if (channelEventTypes.HasFlag(ChannelEventTypes.Alarm) && IsAlarmEvent(coreEvent))
                return true;

            if (channelEventTypes.HasFlag(ChannelEventTypes.UnifiedLog) && IsUnifiedLogEvent(coreEvent))
                return true;

            return false;
        }

        private static bool IsUnifiedLogEvent(CoreEvent e)
        {
            EventDescription description;

            // Descriptions are keyed by the GUID of the raw event's type, so a type with no
            // registered description is never a unified-log event.
            if (ApplicationHost.PluginHost.EventDescriptions.TryGetValue(e.RawEvent.GetType().GUID, out description))
            {
                if (description.SaveMode == EventSaveMode.SaveInUnifiedLog ||
                    description.SaveMode == EventSaveMode.SaveInAlarmListAndInUnifiedLog)
                    return true;
            }
            return false;
        }

        private static bool IsAlarmEvent(CoreEvent e)
        {
            return e.EventCategory == EventCategories.Alarm;
        }
    }
}
