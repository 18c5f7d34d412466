using System;
using System.Threading;
using System.Windows.Threading;
using Gardalor;

/// <summary>
/// Creates periodic timers whose ticks run on the owner's thread: each tick is posted to the owner.
/// A timer is created stopped; the priority is not used, since the owner runs its callbacks in
/// order.
/// </summary>
internal class DispatcherTimerScheduler : IDispatcherTimerScheduler
{
	public IPeriodicTask ScheduleTimer(TimeSpan interval, DispatcherPriority priority, EventHandler tick, IRunnableService owner)
	{
		if (tick == null) throw new ArgumentNullException(nameof(tick));
		if (owner == null) throw new ArgumentNullException(nameof(owner));

		return new PostingTimer(interval, tick, owner);
	}

	private class PostingTimer : IPeriodicTask
	{
		private readonly EventHandler _tick;
		private readonly IRunnableService _owner;
		private readonly Timer _timer;
		private TimeSpan _interval;
		private bool _isEnabled;

		public PostingTimer(TimeSpan interval, EventHandler tick, IRunnableService owner)
		{
			_interval = interval;
			_tick = tick;
			_owner = owner;
			_timer = new Timer(state => _owner.Post(OnTick, null));
		}

		public bool IsEnabled
		{
			get { return _isEnabled; }
			set
			{
				if (value)
					Start();
				else
					Stop();
			}
		}

		public TimeSpan Interval
		{
			get { return _interval; }
			set
			{
				_interval = value;
				if (_isEnabled)
					_timer.Change(_interval, _interval);
			}
		}

		public void Start()
		{
			_isEnabled = true;
			_timer.Change(_interval, _interval);
		}

		public void Stop()
		{
			_isEnabled = false;
			_timer.Change(Timeout.Infinite, Timeout.Infinite);
		}

		private void OnTick(object state)
		{
			if (_isEnabled)
				_tick(this, EventArgs.Empty);
		}
	}
}
