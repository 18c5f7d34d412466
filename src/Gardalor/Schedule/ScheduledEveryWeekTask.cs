/*
 * Schedules runs on chosen weekdays every WeekInterval weeks, at the start time's time of day.
 * Weeks are anchored on the Monday of the start's week. GetPlannedRunDateTime finds the period
 * that holds the current time and collects candidate dates from that period and its neighbours. It
 * then picks the nearest candidates before and after.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gardalor.Schedule
{
    [Serializable]
    [GardalorSerializable]
    public sealed class ScheduledEveryWeekTask : AnalyticScheduledTask
    {
        #region Static fields

        public const int DayInWeekCount = 7;

        public const int OneWeekInterval = 1;

        #endregion

        public override string DescrForLog
        {
            get
            {
                string days = "";
                foreach (var item in daysList)
                {
                    if (!String.IsNullOrEmpty(days))
                        days += ", ";
                    days += String.Format("{0}", item);
                }
                return String.Format("ScheduledEveryWeekTask, days = {0}, weekInterval = {1}", days, weekInterval);
            }
        }

        #region Private fields

        private int weekInterval;

        private readonly List<DayOfWeek> daysList = new List<DayOfWeek>();
        #endregion

        public ScheduledEveryWeekTask(String name, String description) : base(name, description)
        {
            weekInterval = OneWeekInterval;
        }

        public ScheduledEveryWeekTask(DateTime runTime)
        {
            localStartDateTime = runTime;
            weekInterval = OneWeekInterval;
        }

        public override void GetPlannedRunDateTime(DateTime currDt, out DateTime? nextDt, out DateTime? prevDt)
        {
            List<DateTime> listDt = new List<DateTime>();

            // DayOfWeek numbers Sunday as 0, so this gives the Monday of the week, and for a
            // Sunday the Monday after it.
            DateTime firstDayOfCurrentWeek = currDt.AddDays(1 - (int)currDt.DayOfWeek);
            // This keeps the start's time of day, which every candidate below inherits through
            // AddDays.
            DateTime firstDayOfTaskWeek = LocalStartDateTime.AddDays(1 - (int)LocalStartDateTime.DayOfWeek);

            // Number of whole week-interval periods since the Sunday that opens the task's first
            // week; for example, 15 days with weekInterval 2 gives 1.
            int i = (currDt - firstDayOfTaskWeek.AddDays(-1)).Days / DayInWeekCount / weekInterval;
            DateTime _firstDayOfTaskWeek;
            // Integer division truncates toward zero, so for a current time before the start i
            // stays 0 until a whole period has passed. Negative values are then moved back one
            // more period.
            if (i >= 0)
                _firstDayOfTaskWeek = firstDayOfTaskWeek.AddDays(i * weekInterval * DayInWeekCount);
            else
                _firstDayOfTaskWeek = firstDayOfTaskWeek.AddDays((i - 1) * weekInterval * DayInWeekCount);

            // Candidates are the last listed day of the previous period, every listed day of the
            // current period and the first listed day of the next. daysList must be non-empty, or
            // Last and First throw.
            for (int j = -1; j <= 1; j++)
            {
                // Each step of j moves one whole period of weekInterval weeks. The DayOfWeek value
                // minus one is the offset from Monday, so Sunday falls on the day before the
                // anchor.
                DateTime d = _firstDayOfTaskWeek.AddDays(j * weekInterval * DayInWeekCount);

                if (j == -1)
                    listDt.Add(d.AddDays((int)daysList.Last() - 1));
                else if (j == 0)
                {
                    foreach (var item in daysList)
                        listDt.Add(d.AddDays((int)item - 1));
                }
                else if (j == 1)
                    listDt.Add(d.AddDays((int)daysList.First() - 1));
            }

            // When the task's first week is later than the current week, its first listed day is
            // added so that a future start still yields a next run.
            if (firstDayOfTaskWeek.Date > firstDayOfCurrentWeek.Date)
                listDt.Add(firstDayOfTaskWeek.AddDays((int)daysList.First() - 1));

            listDt.Sort();

            // A candidate exactly at currDt counts as next, never as previous.
            nextDt = listDt.Find(x => x >= currDt && x >= LocalStartDateTime);
            prevDt = listDt.FindLast(x => x < currDt);
        }
        
        public int WeekInterval
        {
            get { return weekInterval; }
            set
            {
                weekInterval = value;
                // Values under one are raised to one, which keeps the division in
                // GetPlannedRunDateTime from being by zero.
                if (weekInterval < OneWeekInterval)
                    weekInterval = OneWeekInterval;
            }
        }

        /// <summary>
        /// Returns the live list, so changes made through it skip the duplicate check and sorting
        /// of AddDay.
        /// </summary>
        public List<DayOfWeek> GetDaysList()
        {
            return daysList;
        }

        public void AddDay(DayOfWeek day)
        {
            if (daysList.IndexOf(day) == -1)
            {
                // Sorting keeps First and Last as the earliest and latest weekday in DayOfWeek
                // order, Sunday first.
                daysList.Add(day);
                daysList.Sort();
            }
        }

        public void RemoveDay(DayOfWeek day)
        {
            daysList.Remove(day);
        }
    }
}
