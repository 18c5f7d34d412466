/*
 * Runs an action after a delay set at construction. Restart starts the timer, or stops and starts
 * it again if it is already enabled. The tick handler disables and stops the timer before invoking
 * the action, so the timer does not keep running after the action.
 */
using System;
using Gardalor;

public class DelayedActionTimer : IDisposable
{
    private readonly Action _action;

    private readonly IPeriodicTask _timer;

    public DelayedActionTimer(IDispatcherDelayScheduler scheduler, TimeSpan delay, Action action)
    {
        _action = action;
        _timer = scheduler.CreateTask(delay, SDKCommon.DefaultPluginDispatcherPriority, OnTimerTick, AppLauncher.CoreService);
        // Starts disabled, so nothing fires until the first Restart.
        _timer.IsEnabled = false;
    }

    public void Restart()
    {
        if (!_timer.IsEnabled)
        {
            _timer.Start();
            return;
        }
        _timer.Stop();
        _timer.Start();
    }

    public void Dispose()
    {
        _timer.Stop();
    }

    private void OnTimerTick(object sender, EventArgs e)
    {
        // Ticks whose sender is not an IPeriodicTask are ignored.
        if (!(sender is IPeriodicTask))
        {
            return;
        }
        StopTimer();
        _action?.Invoke();
    }

    private void StopTimer()
    {
        _timer.IsEnabled = false;
        _timer.Stop();
    }
}
