/*
 * Picks a display name for an event id: a non-empty scenario name if the id is the
 * UserScenariosEvent type's GUID, else the converter's name, else the Guid's text.
 */
using System;

namespace Gardalor.RealTimeFrameProviding.SaveableEvents.UserActions
{
    internal static class UserScenariosEventHelper
    {
        public static string GetEventName(IToStringConverter converter, Guid eventId, string scenarioName)
        {
            string name;
            if (!string.IsNullOrEmpty(scenarioName) && IsUserScenariosEvent(eventId))
                name = scenarioName;
            else if (!converter.TryConvertToEventName(eventId, out name))
                name = eventId.ToString();

            return name;
        }

        public static bool IsUserScenariosEvent(Guid eventId)
        {
            return eventId == typeof(UserScenariosEvent).GUID;
        }
    }
}
