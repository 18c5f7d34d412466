/*
 * Schedules runs on chosen days of chosen months, at the start time's time of day. Months and days
 * are kept in ascending lists. GetBorderDates turns them into candidate dates around a moment, and
 * GetPlannedRunDateTime merges the candidates for the current time and, when the start date is
 * later, for the start. It then picks the nearest candidate on each side. A day past a month's
 * length moves to that month's last day, so day 31 runs on 30 April.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gardalor.Schedule
{
    [Serializable]
    [GardalorSerializable]
    public sealed class ScheduledEveryMonthTask : AnalyticScheduledTask
    {
        #region Static fields

        public const int LastDayInMonth = 32;
        public const int MaxDayInMonthCount = 31;
        public const int MonthInYearCount = 12;

        #endregion

        public override string DescrForLog
        {
            get
            {
                string months = "";
                foreach (var item in monthList)
                {
                    if (!String.IsNullOrEmpty(months))
                        months += ", ";
                    months += String.Format("{0}", item);
                }

                string days = "";
                foreach (var item in daysList)
                {
                    if (!String.IsNullOrEmpty(days))
                        days += ", ";
                    days += String.Format("{0}", item);
                }
                return "ScheduledEveryMonthTask, month = " + months + ", days = " + days;
            }
        }

        #region Private fields

        /// <summary>
        /// Both lists must be non-empty before scheduling, because the border search calls First
        /// and Last on them.
        /// </summary>
        private readonly List<int> monthList = new List<int>();
        private readonly List<int> daysList = new List<int>();

        #endregion

        public ScheduledEveryMonthTask(String name, String description)
            : base(name, description)
        {
        }

        public ScheduledEveryMonthTask(DateTime runTime)
        {
            localStartDateTime = runTime;
        }
        
        private void GetBorderDates(DateTime currDt, List<DateTime> listDt)
        {
            int prev_year = currDt.Year;
            int next_year = currDt.Year;
            // FindLast returns 0 when no listed month comes before the current one. That 0 is
            // taken to mean wrapping to the last listed month of the previous year.
            int prev_month = monthList.FindLast(x => x < currDt.Month);
            if (prev_month == 0)
            {
                prev_year -= 1;
                prev_month = monthList.Last();
            }
            // The previous candidate is the last listed day of that month, clamped to the month's
            // length.
            int prev_day = daysList.Last();
            if (DateTime.DaysInMonth(prev_year, prev_month) < prev_day)
                prev_day = DateTime.DaysInMonth(prev_year, prev_month);
            DateTime prev_dt = new DateTime(prev_year, prev_month, prev_day, LocalStartDateTime.Hour, LocalStartDateTime.Minute, LocalStartDateTime.Second);
            listDt.Add(prev_dt);

            // Zero again means not found. When the current month is listed, every listed day in it
            // becomes a candidate, including days already past.
            int curr_month = monthList.Find(x => x == currDt.Month);

            if (curr_month != 0)
                foreach (var day in daysList)
                {
                    int curr_day = day;
                    if (DateTime.DaysInMonth(currDt.Year, curr_month) < curr_day)
                        curr_day = DateTime.DaysInMonth(currDt.Year, curr_month);
                    DateTime curr_dt = new DateTime(currDt.Year, curr_month, curr_day, LocalStartDateTime.Hour, LocalStartDateTime.Minute, LocalStartDateTime.Second);
                    listDt.Add(curr_dt);
                }

            // The same wrap-around applies on this side. With months {3, 9}, days {5, 31} and a
            // current date of 10 June, the candidates are 31 March and 5 September of the same
            // year.
            int next_month = monthList.Find(x => x > currDt.Month);
            if (next_month == 0)
            {
                next_year += 1;
                next_month = monthList.First();
            }
            int next_day = daysList.First();
            if (DateTime.DaysInMonth(next_year, next_month) < next_day)
                next_day = DateTime.DaysInMonth(next_year, next_month);
            DateTime next_dt = new DateTime(next_year, next_month, next_day, LocalStartDateTime.Hour, LocalStartDateTime.Minute, LocalStartDateTime.Second);
            listDt.Add(next_dt);
        }

        public override void GetPlannedRunDateTime(DateTime currDt, out DateTime? nextDt, out DateTime? prevDt)
        {
            List<DateTime> listDt = new List<DateTime>();
            GetBorderDates(currDt, listDt);
            // A start date later than the current date adds the candidates around the start too,
            // so the first run after a future start can be found.
            if (LocalStartDateTime.Date > currDt.Date)
                GetBorderDates(LocalStartDateTime, listDt);
            listDt.Sort();

            // A candidate exactly at currDt counts as next, never as previous; next must also not
            // be before the start.
            nextDt = listDt.Find(x => x >= currDt && x >= LocalStartDateTime);
            prevDt = listDt.FindLast(x => x < currDt);
        }

        /// <summary>
        /// Returns the live list, so changes made through it skip the sorting done by AddMonth.
        /// </summary>
        public List<int> GetMonthList()
        {
            return monthList;
        }

        /// <summary>
        /// Returns the live list, so changes made through it skip the duplicate check and sorting
        /// of AddDay.
        /// </summary>
        public List<int> GetDaysList()
        {
            return daysList;
        }

        public void AddDay(int day)
        {
            // Duplicates are skipped and the list is re-sorted, since the border search takes
            // First and Last as the earliest and latest days.
            if (daysList.IndexOf(day) == -1)
            {
                daysList.Add(day);
                daysList.Sort();
            }
        }

        public void RemoveDay(int day)
        {
            daysList.Remove(day);
        }

        public void AddMonth(int month)
        {
            // Unlike AddDay this allows duplicates; the list is kept ascending for the border
            // search.
            monthList.Add(month);
            monthList.Sort();
        }

        public void RemoveMonth(int month)
        {
            // List.Remove drops only the first match, so a month added twice stays listed once.
            monthList.Remove(month);
        }
    }
}
