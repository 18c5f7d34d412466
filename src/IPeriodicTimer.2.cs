/*
 * Timer contract with a settable enabled flag and interval, plus start and stop calls.
 */
using System;

public interface IPeriodicTimer
{
	bool IsEnabled { get; set; }
	TimeSpan Interval { get; set; }
	void Start();
	void Stop();
}
