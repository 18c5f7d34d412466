using System;
using System.Windows.Threading;
using Gardalor;

/// <summary>
/// Creates timers whose ticks run on a dispatcher at the given priority, on behalf of a running
/// service (what DispatcherDelay, PtzTourScheduler and PerformanceLogger ask of it).
/// </summary>
public interface IDispatcherTimerScheduler : IService
{
	IPeriodicTask ScheduleTimer(TimeSpan interval, DispatcherPriority priority, EventHandler tick, IRunnableService owner);
}
