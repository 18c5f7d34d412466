/*
 * Both tolerance checks delegate to RateLimiter; the DateTime overload also passes true as a
 * fourth argument.
 */
using System;

public sealed class TimeComparer : ITolerancePolicy
{
    public bool IsWithinTolerance(DateTime begin, DateTime end, double maxTimeDiffMs)
    {
        return RateLimiter.IsWithinTolerance(begin, end, maxTimeDiffMs, true);
    }

    public bool IsWithinTolerance(int greaterTime, double lessTime)
    {
        return RateLimiter.IsWithinTolerance(greaterTime, lessTime);
    }
}
