/*
 * Start/stop task with an enable flag and a settable TimeSpan interval.
 */
using System;

public interface IPeriodicTask
{
    bool IsEnabled { get; set; }
    TimeSpan Interval { get; set; }
    void Start();
    void Stop();
}
