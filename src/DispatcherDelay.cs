using System;

using Gardalor;

/// <summary>
/// Обходное решение для проблемы с событиями таймеров в .net пренебрегающего возможностью синхронизации на основании диспатчера.
/// </summary>
public class DispatcherDelay : IDisposable
{
	private readonly Action _eventAction;
	private readonly IPeriodicTask _timer;

	/// <summary>
	/// The timer is created disabled, so nothing fires until ReStartTimer is called.
	/// </summary>
	public DispatcherDelay(IDispatcherTimerScheduler safeDispatcher, TimeSpan timeOutTimeSpan, Action eventAction)
	{
		_eventAction = eventAction;
		_timer = safeDispatcher.ScheduleTimer(timeOutTimeSpan, SDKCommon.DefaultPluginDispatcherPriority, TimerOnTick, ApplicationHost.Instance);
		_timer.IsEnabled = false;
	}

	/// <summary>
	/// Перезапуск таймера.
	/// </summary>
	public void Restart()
	{
		if (!_timer.IsEnabled)
		{
			_timer.Start();
		}
		else
		{
			_timer.Stop();
			_timer.Start();
		}
	}

	public void Dispose()
	{
		_timer.Stop();
	}

	private void TimerOnTick(object sender, EventArgs e)
	{
		if (!(sender is IPeriodicTask))
		{
			return;
		}
		// The timer is disabled before the action runs, so the action fires once per restart
		// rather than periodically.
		SuppressTimer();
		if (_eventAction != null)
		{
			_eventAction();
		}
	}

	private void SuppressTimer()
	{
		_timer.IsEnabled = false;
		_timer.Stop();
	}
}
