/*
 * Takes a plan list through Initialize, then returns sorted per-id next run times and time spans
 * to run.
 */
using System;
using Gardalor.Config;
using System.Collections.Generic;

public interface IPlanScheduler
{
    void Initialize(List<Plan> planList);
    SortedList<Guid, DateTime> GetNextRunTimes(List<Tuple<Guid, DateTime>> lastRunTimes);
    SortedList<Guid, TimeSpan> GetTimeSpanToRun(Guid planId, DateTime time);
}
