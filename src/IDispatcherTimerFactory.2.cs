/*
 * Creates timers that run a handler at an interval and WPF dispatcher priority on a given message
 * loop.
 */
using System;
using System.Windows.Threading;

public interface IDispatcherTimerFactory
{
    ITimerHandle CreateTimer(TimeSpan interval, DispatcherPriority priority, EventHandler handler, IMessageLoop messageLoop);
}
