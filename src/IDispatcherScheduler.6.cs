/*
 * Schedules a handler to run at a fixed interval, with a WPF dispatcher priority and a work queue,
 * and returns the periodic timer.
 */
using System;
using System.Windows.Threading;

#pragma warning disable 1591
#pragma warning disable 1591
public interface IDispatcherScheduler
{
    IPeriodicTimer ScheduleCallback(
        TimeSpan interval,
        DispatcherPriority priority,
        EventHandler handler,
        IAsyncWorkQueue workQueue);
}
#pragma warning restore 1591
