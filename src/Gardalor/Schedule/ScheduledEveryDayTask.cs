/*
 * Schedules a run every DayInterval days at the start time's time of day, counted from the start
 * date. DayInterval never drops below MinInterval. GetPlannedRunDateTime counts whole day periods
 * since the start to pick the runs before and after a given moment.
 */
using System;
using CommonTools;

namespace Gardalor.Schedule
{
    [Serializable]
    [GardalorSerializable]
    public sealed class ScheduledEveryDayTask : AnalyticScheduledTask
    {
        #region Static fields

        public const int MinInterval = 1;
        public const int TaskPullDelay = 10;

        #endregion

        #region Private fields

        private int dayInterval;

        #endregion

        public override string DescrForLog
        {
            get { return string.Format("Daily, dayinterval = {0}", dayInterval); }
        }

        public ScheduledEveryDayTask(String name, String description)
            : base(name, description)
        {
            dayInterval = MinInterval;
        }

        public ScheduledEveryDayTask(DateTime runTime)
        {
            localStartDateTime = runTime;
            dayInterval = MinInterval;
        }

        public override void GetPlannedRunDateTime(DateTime currDt, out DateTime? nextDt, out DateTime? prevDt)
        {
            // Counting from ten seconds after the start keeps a run reported as next for ten
            // seconds after its planned time. With DayInterval 1 and a start at 08:00, a current
            // time of 08:00:05 on the next day gives i = 0, so next is that day's 08:00.
            var sdt = LocalStartDateTime.AddSeconds(TaskPullDelay);
            // The cast applies to TotalDays before the division, so partial days are dropped
            // first. With DayInterval 2, a start on the 1st at 08:00 and now the 4th at 09:00, i
            // is 1, next is the 5th and previous the 3rd.
            var i = (int) (currDt - sdt).TotalDays/DayInterval;
            if (LocalStartDateTime > currDt)
            {
                nextDt = LocalStartDateTime;
                var dStep = (i - 1)*DayInterval;
                prevDt = LocalStartDateTime.AddDays(dStep);
            }
            else
            {
                var dStep = (i + 1)*DayInterval;
                nextDt = LocalStartDateTime.AddDays(dStep);
                dStep = (i) * DayInterval;
                prevDt = LocalStartDateTime.AddDays(dStep);
            }
        }

        public int DayInterval
        {
            get { return dayInterval; }
            set
            {
                dayInterval = value;
                // Zero or negative values are raised to MinInterval, which also keeps the division
                // in GetPlannedRunDateTime from being by zero.
                if (dayInterval < MinInterval)
                    dayInterval = MinInterval;
            }
        }
    }
}
