/*
 * Schedules a handler at an interval and dispatcher priority, returning a periodic task.
 */
using System;
using System.Windows.Threading;

public interface IDispatcherScheduler
{
    IPeriodicTask Schedule(TimeSpan interval, DispatcherPriority priority, EventHandler handler, IDispatchContext dispatchContext);
}
