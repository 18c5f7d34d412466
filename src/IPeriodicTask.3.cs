/*
 * Startable and stoppable task with an enable flag and a settable interval.
 */
using System;

public interface IPeriodicTask
{
    bool IsEnabled { get; set; }
    TimeSpan Interval { get; set; }
    void Start();
    void Stop();
}
