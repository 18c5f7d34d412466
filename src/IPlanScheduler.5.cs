/*
 * Contract that takes a plan list through Initialize and answers two queries, each returning a
 * SortedList keyed by Guid: next-run DateTimes and remaining TimeSpans.
 */
using System;
using System.Collections.Generic;
using Gardalor.Config;

public interface IPlanScheduler
{
	void Initialize(List<Plan> planList);
	SortedList<Guid, DateTime> GetNextRunTimes(List<Tuple<Guid, DateTime>> planTimes);
	SortedList<Guid, TimeSpan> GetRemainingTimes(Guid planId, DateTime time);
}
