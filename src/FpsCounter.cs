/*
 * Measures a channel's frame rate and per-frame processing time and reports them through a
 * callback about once a minute. Callers wrap each frame's work in StartFrame and EndFrame;
 * EndFrame stores the stopwatch time and counts the frame by its timestamp. Once the timestamps
 * span 60 seconds or more since the interval began, FPS and min, max and average timings go into
 * one message for the callback, and a new interval starts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class FpsCounter
{
    private const int ReportIntervalSeconds = 60;
    private const int MaxChannelNameLength = 16;
    private const string Ellipsis = "...";

    private readonly string channelName;
    private readonly Action<string> report;
    private readonly List<double> frameTimes;
    private readonly Stopwatch stopwatch;
    private int frameCount;
    private DateTime intervalStart;

    public FpsCounter(string channelName, Action<string> report)
    {
        this.channelName = Shorten(channelName, MaxChannelNameLength);
        this.report = report;
        this.stopwatch = new Stopwatch();
        // double.MinValue marks that no interval has finished yet.
        this.Fps = double.MinValue;
        this.frameCount = 0;
        this.frameTimes = new List<double>(3000);
        this.intervalStart = DateTime.MinValue;
    }

    public double Fps { get; private set; }

    public void StartFrame()
    {
        stopwatch.Restart();
    }

    public void EndFrame(DateTime frameTime)
    {
        stopwatch.Stop();
        // ElapsedMilliseconds is in whole milliseconds, so frames shorter than one millisecond are
        // recorded as 0.
        frameTimes.Add(stopwatch.ElapsedMilliseconds);
        CountFrame(frameTime);
    }

    private void CountFrame(DateTime frameTime)
    {
        frameCount++;
        if (intervalStart == DateTime.MinValue)
        {
            intervalStart = frameTime;
        }

        // Interval time comes from frame timestamps, not the wall clock; for example, 1500 frames
        // over 60 s give FPS 25.
        double elapsedSeconds = (frameTime - intervalStart).TotalSeconds;
        if (elapsedSeconds < ReportIntervalSeconds)
        {
            return;
        }

        Fps = frameCount / elapsedSeconds;
        string message = string.Format("{0}: Channel=\"{1}\" FPS={2:F2}", frameTime, channelName, Fps);
        if (frameTimes.Count > 0)
        {
            Tuple<double, double, double> stats = GetFrameTimeStats();
            message += string.Format(" AvgTime={0:F1}ms MinTime={1:F1}ms MaxTime={2:F1}ms", stats.Item3, stats.Item1, stats.Item2);
        }

        report(message);
        frameCount = 0;
        intervalStart = frameTime;
        frameTimes.Clear();
    }

    private Tuple<double, double, double> GetFrameTimeStats()
    {
        double min = double.MaxValue;
        double max = double.MinValue;
        double sum = 0d;

        foreach (double time in frameTimes)
        {
            max = Math.Max(max, time);
            min = Math.Min(min, time);
            sum += time;
        }

        return Tuple.Create(min, max, sum / frameTimes.Count);
    }

    private static string Shorten(string text, int maxLength = MaxChannelNameLength)
    {
        // Names over 16 characters are cut to 13 plus "...", so a 20-character name becomes 16
        // characters; a null name throws.
        return text.Length > maxLength
            ? text.Substring(0, maxLength - Ellipsis.Length) + Ellipsis
            : text;
    }
}
