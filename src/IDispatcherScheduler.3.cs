/*
 * Schedules an EventHandler on the WPF dispatcher with an interval, a priority and a UI context,
 * returning an IPollingTimer.
 */
using System;
using System.Windows.Threading;

public interface IDispatcherScheduler
{
    IPollingTimer ScheduleOnDispatcher(TimeSpan interval, DispatcherPriority priority, EventHandler handler, IUiSyncContext context);
}
