using System;
using System.Windows.Threading;

/// <summary>
/// Defines a scheduler that returns a periodic task running a callback at a given interval and
/// priority.
/// </summary>
public interface IDispatcherScheduler
{
    IPeriodicTask ScheduleCallback(TimeSpan interval, DispatcherPriority priority, EventHandler callback, IDispatcherContext context);
}
