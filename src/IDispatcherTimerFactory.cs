/*
 * Builds periodic tasks from an interval, a WPF dispatcher priority, a tick handler and a
 * thread-control object.
 */
using System;
using System.Windows.Threading;

public interface IDispatcherTimerFactory {
    IPeriodicTask CreateTimer(TimeSpan time, DispatcherPriority priority, EventHandler callback, IThreadControl data);

}
