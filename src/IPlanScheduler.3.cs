/*
 * Plan timing contract. Initialize takes the plan list. Next start times and remaining times come
 * back in SortedLists ordered by Guid key.
 */
using System;
using System.Collections.Generic;
using Gardalor.Config;

public interface IPlanScheduler
{
    void Initialize(List<Plan> planList);

    SortedList<Guid, DateTime> GetNextStartTimes(List<Tuple<Guid, DateTime>> lastRunTimes);

    SortedList<Guid, TimeSpan> GetRemainingTimes(Guid planId, DateTime time);
}
