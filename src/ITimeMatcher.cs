using System;

public interface ITimeMatcher
{
    /// <summary>
    /// Two overloads: one compares two timestamps, the other checks a single integer value.
    /// </summary>
    bool IsInTolerance(DateTime first, DateTime second, double tolerance);

    bool IsInTolerance(int value, double tolerance);
}
