/*
 * Declares a scheduler that loads plans and computes next run times and delays keyed by Guid.
 */
using System;
using System.Collections.Generic;

public interface IPlanScheduler
{
    void Initialize(List<Gardalor.Config.Plan> planList);
    SortedList<Guid, DateTime> CalculateNextRuns(List<Tuple<Guid, DateTime>> lastFrameTuples);
    SortedList<Guid, TimeSpan> CalculateDelays(Guid locationId, DateTime utcNow);
}
