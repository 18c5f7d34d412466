/*
 * Task with an enable flag and an interval that can be started and stopped.
 */
using System;

public interface IPeriodicTask
{
    bool IsEnabled { get; set; }
    TimeSpan Interval { get; set; }

    void Start();
    void Stop();
}
