/*
 * Accepts a timestamp only if the average gap across a 50-entry window of accepted timestamps,
 * including the new one, exceeds the base interval. A rejected timestamp is taken back out of the
 * window.
 */
using System;

public class FrameIntervalChecker : RateLimiter
{
    private readonly TimeIntervalWindow _intervalWindow;

    public FrameIntervalChecker(double maximumIdleTimeBetweenAliveMessages)
        : base(maximumIdleTimeBetweenAliveMessages)
    {
        _intervalWindow = new TimeIntervalWindow(50, base.IntervalMilliseconds);
    }

    public override bool TryAccept(DateTime time)
    {
        try
        {
            _intervalWindow.Add(time);
            // The first timestamp after construction or Reset is always accepted, because a
            // one-entry window reports the interval plus one.
            if (_intervalWindow.GetAverageInterval() > base.IntervalMilliseconds)
            {
                return true;
            }

            _intervalWindow.RemoveLatest();
            return false;
        }
        catch (Exception ex)
        {
            _intervalWindow.Reset();
            LogHost.LogException(ex, "Error processing time frame");
            return false;
        }
    }
}
