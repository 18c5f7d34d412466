/*
 * Contract for a task with an enabled flag and an interval, started and stopped explicitly.
 */
using System;

namespace Gardalor
{
    public interface IPeriodicTask
    {
        bool IsEnabled { get; set; }
        TimeSpan Interval { get; set; }
        void Start();
        void Stop();
    }
}
