/*
 * Contract initialized with a plan list. It is then queried for next run times from last run
 * times, or for remaining times relative to a plan and a moment.
 */
using System;
using System.Collections.Generic;

using Gardalor.Config;

namespace Gardalor
{
    public interface IPlanScheduler
    {
        void Initialize(List<Plan> planList);
        /// <summary>
        /// Results are keyed by plan Guid in a SortedList, so entries are ordered by Guid, not by
        /// time.
        /// </summary>
        SortedList<Guid, DateTime> GetNextRunTimes(List<Tuple<Guid, DateTime>> lastRunTimes);
        SortedList<Guid, TimeSpan> GetRemainingTimes(Guid planId, DateTime time);
    }
}
