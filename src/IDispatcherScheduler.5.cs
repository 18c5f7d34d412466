/*
 * Schedules an EventHandler callback on a worker at an interval and DispatcherPriority, returning
 * an IPeriodicTask.
 */
using System;
using System.Windows.Threading;

public interface IDispatcherScheduler
{
    IPeriodicTask ScheduleCallback(TimeSpan interval, DispatcherPriority priority, EventHandler callback, IDispatcherWorker worker);
}
