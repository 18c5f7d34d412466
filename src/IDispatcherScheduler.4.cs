/*
 * Schedules a handler at an interval and WPF dispatcher priority on a worker thread, returning a
 * polling timer.
 */
using System;
using System.Windows.Threading;

public interface IDispatcherScheduler
{
    IPollingTimer ScheduleTask(TimeSpan interval, DispatcherPriority priority, EventHandler handler, IWorkerThread workerThread);
}
