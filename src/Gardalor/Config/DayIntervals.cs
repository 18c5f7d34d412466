/*
 * Holds a set of time-of-day intervals, each tagged with a SelectedStatus. They are kept in three
 * parallel lists, and the entries at the same index form one interval. Intervals are added one at
 * a time or replaced all at once. IsInside checks a single moment and IsIntervalInside checks a
 * span, and both place times on the fixed StandartDay date so only the time of day matters. After
 * deserialization, data in either of two older tuple-list fields is moved into the parallel lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Gardalor.Config
{
    [Serializable]
    [GardalorSerializable]
    public class DayIntervals
    {
        [OptionalField]
        [Obsolete("Устарело")]
        List<Tuple<DateTime, DateTime>> selectedIntervals;

        [Obsolete("Устарело - не работает в линуксе")]
        [OptionalField]
        List<Tuple<DateTime, DateTime, SelectedStatus>> selectedIntervalsEx;

        /// <summary>
        /// Index i in the From, To and SelectedStatus lists together describes one interval, so the
        /// three lists must stay the same length.
        /// </summary>
        [OptionalField]
        List<DateTime> selectedIntervalsFrom = new List<DateTime>();
        [OptionalField]
        List<DateTime> selectedIntervalsTo = new List<DateTime>();
        [OptionalField]
        List<SelectedStatus> selectedIntervalsSelectedStatus = new List<SelectedStatus>();

        public DayIntervals()
        {
        }

        /// <summary>
        /// Fixed reference date; times of day are added onto it so that values from different dates
        /// can be compared.
        /// </summary>
        public static DateTime StandartDay
        {
            get
            {
                return new DateTime(2011, 7, 7, 0, 0, 0, DateTimeKind.Local);
            }
        }

        public void Clear()
        {
            if (selectedIntervalsFrom != null)
                selectedIntervalsFrom.Clear();
            if (selectedIntervalsTo != null)
                selectedIntervalsTo.Clear();
            if(selectedIntervalsSelectedStatus != null)
                selectedIntervalsSelectedStatus.Clear();
        }

        public bool IsInside(DateTime localTime, SelectedStatus status)
        {
            // Keeps only the time of day: 14:30 on any date becomes StandartDay at 14:30.
            DateTime dateFilter = StandartDay.AddTicks((localTime - localTime.Date).Ticks);

            for(int i=0; i<selectedIntervalsFrom.Count; i++)
            {
                // Compares the full DateTime values, date included, and skips the entry when they
                // are equal.
                if (selectedIntervalsFrom[i] == selectedIntervalsTo[i])//Всегда
                    continue;

                DateTime intervalStart = StandartDay + selectedIntervalsFrom[i].TimeOfDay;

                DateTime intervalEnd = StandartDay + selectedIntervalsTo[i].TimeOfDay;
                // An end at exactly midnight means the end of the day: 22:00 to 00:00 becomes
                // StandartDay 22:00 to the next day's 00:00, so 23:00 matches. Both bounds are
                // inclusive.
                if (intervalEnd.TimeOfDay == TimeSpan.Zero)
                    intervalEnd = intervalEnd.AddDays(1);

                if (dateFilter >= intervalStart
                    && dateFilter <= intervalEnd
                    && selectedIntervalsSelectedStatus[i] == status)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsIntervalInside(DateTime fromTime, DateTime toTime, SelectedStatus status)
        {
            // fromTime and toTime are compared with the placed bounds as given, so callers must
            // pass times already on StandartDay. A midnight end stays at the start of the
            // reference day here.
            for (int i = 0; i < selectedIntervalsFrom.Count; i++)
            {
                DateTime intervalStart = StandartDay + selectedIntervalsFrom[i].TimeOfDay;

                DateTime intervalEnd = StandartDay + selectedIntervalsTo[i].TimeOfDay;

                // The three cases are overlap at the start, overlap at the end, and a span lying
                // wholly inside. For 09:00–12:00, the query 08:00–10:00 hits the first,
                // 11:00–13:00 the second and 10:00–11:00 the third. A query that only touches an
                // endpoint, such as 12:00–13:00, matches none.
                if ((fromTime <= intervalStart && toTime > intervalStart && selectedIntervalsSelectedStatus[i] == status)// перекрывает со слева
                    || (fromTime < intervalEnd   && toTime >=intervalEnd && selectedIntervalsSelectedStatus[i] == status)//перекрывает со справа
                    || (fromTime >= intervalStart  && toTime <= intervalEnd && selectedIntervalsSelectedStatus[i] == status)//полное перекрытие)
                    )
                {
                    return true;
                }
            }
            return false;
        }

        public void AddInterval(DateTime fromTime, DateTime toTime, SelectedStatus status)
        {
            // Appends to all three lists together to keep them aligned.
            selectedIntervalsFrom.Add(fromTime);
            selectedIntervalsTo.Add(toTime);
            selectedIntervalsSelectedStatus.Add(status);
        }

        public List<DateTime> GetAllFrom()
        {
            return selectedIntervalsFrom.Clone();
        }

        public List<DateTime> GetAllTo()
        {
            return selectedIntervalsTo.Clone();
        }

        public List<SelectedStatus> GetAllSelectedStatus()
        {
            return selectedIntervalsSelectedStatus.Clone();
        }

        public void SetAllIntervals(List<DateTime> from, List<DateTime> to, List<SelectedStatus> selectedStatus)
        {
            // Stores the caller's list references directly, so later changes to those lists show
            // up here. The three lists must be the same length.
            selectedIntervalsFrom = from;
            selectedIntervalsTo = to;
            selectedIntervalsSelectedStatus = selectedStatus;
        }


        /// <summary>
        /// Field initializers do not run during deserialization, so lists missing from old data
        /// arrive null.
        /// </summary>
        [OnDeserializedAttribute]
        void OnDeserializedMethod(StreamingContext context)
        {
            // The tuple field with a status takes precedence over the pair field. Its values are
            // spread into the parallel lists, and then the field is cleared.
            if(selectedIntervalsEx != null)
            {
                selectedIntervalsFrom = new List<DateTime>();
                selectedIntervalsTo = new List<DateTime>();
                selectedIntervalsSelectedStatus = new List<SelectedStatus>();
                for (int i = 0; i < selectedIntervalsEx.Count; i++)
                {
                    selectedIntervalsFrom.Add(selectedIntervalsEx[i].Item1);
                    selectedIntervalsTo.Add(selectedIntervalsEx[i].Item2);
                    selectedIntervalsSelectedStatus.Add(selectedIntervalsEx[i].Item3);
                }
                selectedIntervalsEx = null;
            }
            else if (selectedIntervals != null)
            {
                selectedIntervalsFrom = new List<DateTime>();
                selectedIntervalsTo = new List<DateTime>();
                selectedIntervalsSelectedStatus = new List<SelectedStatus>();
                foreach(var interval in selectedIntervals)
                {
                    selectedIntervalsFrom.Add(interval.Item1);
                    selectedIntervalsTo.Add(interval.Item2);
                    // Old pair entries carried no status, so each one becomes Always.
                    selectedIntervalsSelectedStatus.Add(SelectedStatus.Always);
                }
                selectedIntervals = null;
            }

            // When none of the fields were stored, empty lists are created so that the query
            // methods can index without null checks.
            if(selectedIntervalsFrom ==null)
            {
                selectedIntervalsFrom = new List<DateTime>();
                selectedIntervalsTo = new List<DateTime>();
                selectedIntervalsSelectedStatus = new List<SelectedStatus>();
            }
        }

        public override bool Equals(object obj)
        {
            if (obj is DayIntervals)
            {
                // Two instances whose From lists are null compare unequal, even to each other.
                if ((obj as DayIntervals).selectedIntervalsFrom != null
                    && selectedIntervalsFrom != null
                    && (obj as DayIntervals).selectedIntervalsFrom.Count == selectedIntervalsFrom.Count)
                {
                    for (int i = 0; i < selectedIntervalsFrom.Count; i++)
                    {
                        if (!(obj as DayIntervals).selectedIntervalsFrom[i].Equals(selectedIntervalsFrom[i])
                            || !(obj as DayIntervals).selectedIntervalsTo[i].Equals(selectedIntervalsTo[i])
                            || !(obj as DayIntervals).selectedIntervalsSelectedStatus[i].Equals(selectedIntervalsSelectedStatus[i]))
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        public override int GetHashCode()
        {
 	        // A constant hash keeps equal instances hashing alike; hashed collections then rely on
 	        // Equals for every lookup.
 	        return 0;
        }
    }
}
