/*
 * Initialized from a plan list; it maps items to start times and gives offsets for a plan at a
 * time, both as lists sorted by Guid.
 */
using System;
using System.Collections.Generic;

public interface IScheduleCalculator
{
    void Initialize(List<Gardalor.Config.Plan> planList);
    SortedList<Guid, DateTime> GetStartTimes(List<Tuple<Guid, DateTime>> items);
    SortedList<Guid, TimeSpan> GetOffsets(Guid planId, DateTime time);
}
