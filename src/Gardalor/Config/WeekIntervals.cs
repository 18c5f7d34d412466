using System;
using System.Collections.Generic;
using Gardalor;

namespace Gardalor.Config
{
    /// <summary>
    /// A week's schedule: the intervals of each day of the week. A day with no intervals matches
    /// no moment.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class WeekIntervals
    {
        private Dictionary<DayOfWeek, DayIntervals> _days = new Dictionary<DayOfWeek, DayIntervals>();

        /// <summary>
        /// True when the local time falls in an interval of its day of the week that has the given
        /// status.
        /// </summary>
        public bool IsInside(DateTime localTime, SelectedStatus status)
        {
            DayIntervals day;
            return _days.TryGetValue(localTime.DayOfWeek, out day) && day != null && day.IsInside(localTime, status);
        }
    }
}
