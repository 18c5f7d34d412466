/*
 * Scheduler for recording plans. Initialize loads the plan list. Next run times and durations are
 * then returned in SortedLists ordered by plan Guid.
 */
using System;
using System.Collections.Generic;
using Gardalor.Config;

public interface IPlanScheduler {
    /// <summary>
    /// Инициализация сервиса
    /// </summary>
    /// <param name="planList">Список планов записи</param>
    void Initialize(List<Plan> planList);

    SortedList<Guid, DateTime> ComputeNextRunTimes(List<Tuple<Guid, DateTime>> planIds);

    SortedList<Guid, TimeSpan> ComputeDurations(Guid planId, DateTime backupCheckAt);
}
