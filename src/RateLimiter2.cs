/*
 * Lets events through at most _rate times per second, judged by their times; forced events are
 * timed against the last forced pass, and normal ones against the last pass of either kind.
 */
using System;

public class RateLimiter2
{
    public const double DefaultRate = 3.5;
    protected const double MillisecondsPerSecond = 1000d;

    protected readonly double _rate;
    protected readonly double _intervalMs;
    protected DateTime? _lastForcedTime;
    protected DateTime? _lastTime;

    public RateLimiter2(double rate = DefaultRate)
    {
        _rate = rate;
        // At the default 3.5 per second the interval is about 285.7 ms.
        _intervalMs = MillisecondsPerSecond / _rate;
    }

    public bool TryPass(DateTime time, bool isForced = false)
    {
        DateTime? last = isForced ? _lastForcedTime : _lastTime;
        if (!last.HasValue || TimeUtils.IsTimeOver(time, last.Value, _intervalMs, true))
        {
            _lastTime = time;
            if (isForced)
            {
                _lastForcedTime = time;
            }
            return true;
        }
        return false;
    }
}
