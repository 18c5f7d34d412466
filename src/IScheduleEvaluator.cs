/*
 * Checks schedule membership for a time range or a day index against a threshold.
 */
using System;

public interface IScheduleEvaluator
{
    bool IsInSchedule(DateTime startTime, DateTime endTime, double threshold);
    bool IsInSchedule(int dayIndex, double threshold);
}
