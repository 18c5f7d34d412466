/*
 * Schedules runs every fixed number of seconds, minutes or hours, counted from the task's start
 * time. The interval is stored only in seconds, in IntervalS. Unit only decides how Interval reads
 * and writes that value. GetPlannedRunDateTime works in seconds from the start time to find the
 * runs on either side of a given moment.
 */
using System;
using CommonTools;

namespace Gardalor.Schedule
{
    [Serializable]
    [GardalorSerializable]
    public sealed class ScheduledByIntervalTask : AnalyticScheduledTask
    {
        #region Enums

        public enum IntervalUnit
        {
            Seconds,
            Minutes,
            Hours
        }

        #endregion

        #region Private fields

        private IntervalUnit unit;
        // interval in seconds
        public uint IntervalS { get; private set; }

        #endregion

        /// <summary>
        /// Reading converts the seconds back to the unit with integer division, so 90 seconds in
        /// Minutes reads as 1. Changing Unit afterwards reinterprets the stored seconds instead of
        /// converting them.
        /// </summary>
        public uint Interval
        {
            get
            {
                switch (unit)
                {
                    case IntervalUnit.Seconds:
                        return IntervalS;

                    case IntervalUnit.Minutes:
                        return IntervalS/60;
                    default:
                        return IntervalS/3600;
                }
            }
            set
            {
                switch (unit)
                {
                    case IntervalUnit.Seconds:
                        IntervalS = value;
                        break;

                    case IntervalUnit.Minutes:
                        IntervalS = value*60;
                        break;
                    default:
                        IntervalS = value*3600;
                        break;
                }
            }
        }

        public IntervalUnit Unit
        {
            get { return unit; }
            set { unit = value; }
        }

        public ScheduledByIntervalTask(String name, String description) : base(name, description)
        {
        }

        public ScheduledByIntervalTask(DateTime runTime, uint interval, IntervalUnit unit)
        {
            localStartDateTime = runTime;
            // The unit must be set before Interval, because the Interval setter picks its
            // multiplier from it.
            this.unit = unit;
            Interval = interval;
        }

        public override string DescrForLog
        {
            get
            {
                return string.Format("Interval, Unit = {0}, Interval = {1}",
                                     Unit, Interval);
            }
        }

        public override void GetPlannedRunDateTime(DateTime currDt, out DateTime? nextDt, out DateTime? prevDt)
        {
            long i;
            // Counts whole intervals elapsed since the start, with the cast truncating toward
            // zero. An IntervalS of zero makes this integer division throw.
            i = (long)(currDt - LocalStartDateTime).TotalSeconds / IntervalS;
            if (LocalStartDateTime > currDt)
            {
                // Before the start, the next run is the start itself.
                nextDt = LocalStartDateTime;
                var dStep = (i - 1) * IntervalS;
                prevDt = LocalStartDateTime.AddSeconds(dStep);
            }
            else
            {
                // Example: start 10:00, IntervalS 600 and current 10:25 give 1500 seconds and i =
                // 2, so next is 10:30 and previous 10:20. A current time exactly on a run, such as
                // 10:20, reports that run as previous.
                var dStep = (i + 1) * IntervalS;
                nextDt = LocalStartDateTime.AddSeconds(dStep);
                dStep = (i) * IntervalS;
                prevDt = LocalStartDateTime.AddSeconds(dStep);
            }
        }
    }
}
