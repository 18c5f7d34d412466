/*
 * Schedule entry that tests a UTC time and a status, and carries a priority.
 */
using System;
using Gardalor.Config;

#pragma warning disable 612

internal interface IScheduleEntry
{
    bool IsSheduled(DateTime utcTime, SelectedStatus status);
    int Priority { get; }
}
