/*
 * Reports whether a fixed number of milliseconds has passed since construction or the last
 * Restart, measured in UTC.
 */
using System;

public class TimeoutTimer
{
	private readonly TimeSpan _timeout;
	private DateTime _startTime;

	public TimeoutTimer(int timeoutMilliseconds)
	{
		_timeout = new TimeSpan(0, 0, 0, 0, timeoutMilliseconds);
		_startTime = DateTime.UtcNow;
	}

	public void Restart()
	{
		_startTime = DateTime.UtcNow;
	}

	public bool IsExpired()
	{
		return DateTime.UtcNow - _startTime > _timeout;
	}
}
