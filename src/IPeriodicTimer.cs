/*
 * Timer with a settable enabled flag and TimeSpan interval, plus Start and Stop calls.
 */
using System;

public interface IPeriodicTimer
{
    bool IsEnabled { get; set; }
    TimeSpan Interval { get; set; }
    void Start();
    void Stop();
}
