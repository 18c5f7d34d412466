/*
 * Checks whether recording is scheduled at a UTC time, and resolves scheduled values with a
 * default.
 */
using Gardalor.Config;
using System;

public interface IRecordingScheduler
{
    bool IsRecordingScheduled(DateTime utcTime, SelectedStatus status);
    object ResolveScheduledValue(int index, Guid id, object defaultValue);
}
