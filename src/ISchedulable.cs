/*
 * Internal contract that says whether an item is scheduled at a UTC time for a status, and gives
 * its priority.
 */
using System;
using Gardalor.Config;

internal interface ISchedulable
{
    bool IsSheduled(DateTime utcTime, SelectedStatus status);
    int Priority { get; }
}
