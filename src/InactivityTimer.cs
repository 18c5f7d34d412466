/*
 * Reports expiry once strictly more than the given milliseconds have passed, in UTC, since
 * construction or the last Touch.
 */
using System;

public class InactivityTimer
{
	private readonly TimeSpan _timeout;
	private DateTime _lastActivity;

	public InactivityTimer(int timeoutMs)
	{
		_timeout = new TimeSpan(0, 0, 0, 0, timeoutMs);
		_lastActivity = DateTime.UtcNow;
	}

	public void Touch()
	{
		_lastActivity = DateTime.UtcNow;
	}

	public bool IsExpired()
	{
		return DateTime.UtcNow - _lastActivity > _timeout;
	}
}
