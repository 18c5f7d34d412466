/*
 * Internal contract that checks a UTC time against a selected status and exposes a retry count.
 */
using System;
using Gardalor.Config;

internal interface IScheduleChecker
{
	bool IsSheduled(DateTime utcTime, SelectedStatus status);
	int RetryCount { get; }
}
