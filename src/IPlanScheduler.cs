/*
 * Takes a plan list, computes next run times per plan Guid from last run times, and computes
 * intervals for a plan at a given time.
 */
using Gardalor.Config;
using System;
using System.Collections.Generic;

public interface IPlanScheduler
{
    void Initialize(List<Plan> planList);
    SortedList<Guid, DateTime> ComputeNextRunTimes(List<Tuple<Guid, DateTime>> lastRunTimes);
    SortedList<Guid, TimeSpan> ComputeIntervals(Guid planId, DateTime time);
}
