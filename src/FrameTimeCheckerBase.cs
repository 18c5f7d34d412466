using System;

/// <summary>
/// Base for checks that judge from frame times whether frames arrive slower than the given
/// maximum interval.
/// </summary>
public abstract class FrameTimeCheckerBase
{
    protected FrameTimeCheckerBase(double maxFrameIntervalMs)
    {
        MaxFrameIntervalMs = maxFrameIntervalMs;
    }

    public double MaxFrameIntervalMs { get; private set; }

    public abstract bool IsFrameSlow(DateTime frameTime);
}
