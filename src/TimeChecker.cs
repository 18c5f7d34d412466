using System;

/// <summary>
/// Tells whether a given span of time has passed between two moments.
/// </summary>
internal static class TimeChecker
{
    /// <summary>
    /// True when at least <paramref name="intervalMs"/> milliseconds lie between
    /// <paramref name="since"/> and <paramref name="now"/>; with <paramref name="inclusive"/>
    /// false the span must be strictly longer.
    /// </summary>
    public static bool IsTimeElapsed(DateTime now, DateTime since, double intervalMs, bool inclusive)
    {
        var elapsedMs = (now - since).TotalMilliseconds;
        return inclusive ? elapsedMs >= intervalMs : elapsedMs > intervalMs;
    }
}
