using System;

/// <summary>
/// There are two overloads: one checks a time span and one checks a count, each against the same
/// kind of threshold.
/// </summary>
public interface IThresholdChecker
{
    bool IsExceeded(
        DateTime start,
        DateTime end,
        double threshold);

    bool IsExceeded(
        int count,
        double threshold);
}
