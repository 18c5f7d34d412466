/*
 * Adapts DateTimeExtensions2 time checks to ITimeWindowChecker; both overloads return the helper's
 * results unchanged.
 */
using System;

public sealed class TimeComparer : ITimeWindowChecker
{
    public bool IsWithinWindow(DateTime time, DateTime otherTime, double milliseconds)
    {
        return DateTimeExtensions2.IsTimeOver(time, otherTime, milliseconds, true);
    }

    public bool IsWithinWindow(int time, double otherTime)
    {
        return DateTimeExtensions2.IsTickTimeOver(time, otherTime);
    }
}
