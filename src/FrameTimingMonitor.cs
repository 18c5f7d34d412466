/*
 * Throttles frames by timestamp. A frame is accepted only while the mean gap over the recent
 * history plus the new frame exceeds the base class's IntervalMilliseconds, and a rejected frame
 * is taken back out of that history.
 */
using System;

public class FrameTimingMonitor : RateLimiter
{
    private readonly Deltas8ByLast deltasLast;

    public FrameTimingMonitor(double defaultValue) : base(defaultValue)
    {
        // With IntervalMilliseconds as the default, a lone first frame averages
        // IntervalMilliseconds + 1 and passes.
        deltasLast = new Deltas8ByLast(50, IntervalMilliseconds);
    }

    public override bool TryAccept(DateTime time)
    {
        try
        {
            deltasLast.Push(time);
            if (deltasLast.AverageIntervalMs() > IntervalMilliseconds) // Если прошло слишком много времени, то в обработку идём
            {
                return true;
            }
            deltasLast.RemoveLastFrame();
            return false;
        }
        catch (Exception exc)
        {
            // Clearing the history after a failure makes the next frame start a fresh window.
            deltasLast.Reset();
            LogHost.LogException(exc, "Ошибка обработки времени кадра");
            return false;
        }
    }
}
