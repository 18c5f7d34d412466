/*
 * Limits events to a set rate: TryAcquire admits an event and stamps its time when none was
 * admitted yet, at least one interval has passed, or the given time is earlier than the last one.
 */
using System;

public class RateLimiter
{
	protected DateTime? lastEventTime = null;
	protected double ratePerSecond = 10;
	protected TimeSpan interval = TimeSpan.FromMilliseconds(100);
	public RateLimiter(double query_frequency_hrz)
	{
		SetRate(query_frequency_hrz);
	}
	public void SetRate(double new_query_frequency_hrz)
	{
		// Changes under 0.01 Hz are ignored. The rate has a floor of 0.1 Hz, so the interval is at
		// most 10 s; 4 Hz gives 250 ms.
		if (Math.Abs(ratePerSecond - new_query_frequency_hrz) > .01)
		{
			ratePerSecond = new_query_frequency_hrz;
			try
			{
				if (ratePerSecond < .1)
					ratePerSecond = .1;
				interval = TimeSpan.FromMilliseconds(TimeSpan.FromMilliseconds(1000).TotalMilliseconds / ratePerSecond);
			}
			catch (Exception e)
			{
				LogHost.LogException(e, "");
			}
		}
	}
	public double IntervalMilliseconds
	{
		get
		{
			return interval.TotalMilliseconds;
		}
	}
	public virtual bool TryAcquire(DateTime z)
	{
		// A time earlier than the last event is admitted, which restarts timing from it.
		if (lastEventTime == null || z - lastEventTime.Value >= interval || lastEventTime.Value > z)
		{
			lastEventTime = z;
			return true;
		}
		return false;
	}
	public bool MarkTime(DateTime z)
	{
		lastEventTime = z;
		return true;
	}
	public void Reset()
	{
		lastEventTime = null;
	}
}
