/*
 * Tracks the timing of video frames in one stream. Frames that are not video are ignored, and each
 * video frame adds the gap since the previous one to the running totals. The frame count and the
 * sum of gaps longer than one second can be read and reset atomically. VideoSeconds and
 * NoVideoSeconds keep accumulating, since Reset does not clear them.
 */
using Gardalor.RealTimeFrameProviding;
using System;
using System.Threading;

public class StreamFrameStatistics
{
    private DateTime? previousFrameTime;
    private double noVideoSeconds;
    private double videoSeconds;
    private int videoFrameCount;
    private int deltaSecondsTotal;

    public double NoVideoSeconds => noVideoSeconds;
    public double VideoSeconds => videoSeconds;

    public void UpdateVideoStreamFrameStatistics(RawFrameWrapper frame)
    {
        if (!RawFramesExtensions.IsVideoFrame(frame))
            return;

        double deltaSecs = 0;
        CalculateStreamFramePerfomaceMetrics(frame, ref previousFrameTime, ref videoSeconds, ref noVideoSeconds, ref deltaSecs);

        Interlocked.Increment(ref videoFrameCount);
        
        // Only gaps over one second count, rounded to whole seconds by Convert.ToInt32, so a 2.6 s
        // gap adds 3. For the first frame deltaSecs stays 0.
        int deltaMSec = deltaSecs > 1 ? Convert.ToInt32(deltaSecs) : 0;
        if (deltaMSec > 0)
        {
            Interlocked.Add(ref deltaSecondsTotal, deltaMSec);
        }
    }

    public int GetVideoFrameCount()
    {
        return Interlocked.CompareExchange(ref videoFrameCount, 0, 0);
    }

    public int GetDeltaSecondsTotal()
    {
        return Interlocked.CompareExchange(ref deltaSecondsTotal, 0, 0);
    }

    public void Reset()
    {
        Interlocked.Exchange(ref videoFrameCount, 0);
        Interlocked.Exchange(ref deltaSecondsTotal, 0);
    }

    private static void CalculateStreamFramePerfomaceMetrics(RawFrameWrapper rawFrame, ref DateTime? previousFrameTime, ref double videoFramesReceivedSecs, ref double noVideoFramesSecs, ref double deltaSecs)
    {
        DateTime? prevFrameTime = previousFrameTime;
        DateTime frameTime = rawFrame.TimeStamp;
        previousFrameTime = frameTime;
        // The first frame only records its time, because there is no earlier frame to measure
        // from.
        if (!prevFrameTime.HasValue)
            return;
        
        double delta = (frameTime - prevFrameTime.Value).TotalSeconds;

        videoFramesReceivedSecs += delta;

        // Gaps of one second or less count as continuous video. Longer gaps are also added to
        // noVideoFramesSecs and reported through deltaSecs.
        if (!(delta > 1))
            return;

        noVideoFramesSecs += delta;
        deltaSecs = delta;
    }
}
