/*
 * Schedule entry with a priority, a UTC time and status check through IsSheduled, and an Invoke
 * callback.
 */
using System;
using Gardalor.Config;

public interface IScheduleItem
{
    bool IsSheduled(DateTime utcTime, SelectedStatus status);
    int Priority { get; }
    object Invoke(int index, Guid id, object state);
}
