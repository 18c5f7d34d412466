using System;

public class FrameTimeWindow
{
    private readonly int _flushAverageFrameAnalysedDuration;
    private readonly DateTime[] _framesAnalysedTimes;
    private int _framesAnalysedTimeCount;
    private readonly double _highFrameAnalysisIntervalThresholdMs;

    public FrameTimeWindow(int flushAverageFrameAnalysedDuration, double highFrameAnalysisIntervalThresholdMs)
    {
        _flushAverageFrameAnalysedDuration = flushAverageFrameAnalysedDuration;
        // One slot beyond the window size gives the shift in Add room without losing the newest
        // entry.
        _framesAnalysedTimes = new DateTime[_flushAverageFrameAnalysedDuration + 1];
        _framesAnalysedTimeCount = 0;
        _highFrameAnalysisIntervalThresholdMs = highFrameAnalysisIntervalThresholdMs;
    }

    public void Add(DateTime currentTime)
    {
        ShiftTimesToLeft();

        //Первое время - самое новое
        _framesAnalysedTimes[0] = currentTime;

        if (_framesAnalysedTimeCount < _flushAverageFrameAnalysedDuration)
            _framesAnalysedTimeCount++;
    }

    private void ShiftTimesToLeft()
    {
        for (var i = _flushAverageFrameAnalysedDuration; i > 0; i--)
        {
            _framesAnalysedTimes[i] = _framesAnalysedTimes[i - 1];
        }
    }

    public double GetAverageIntervalMs()
    {
        // A single time has no interval, so a value just above the threshold is returned and is
        // treated as exceeded. A count of 0, for example after Reset, divides by -1 and returns a
        // negative number.
        if (_framesAnalysedTimeCount == 1)
            return _highFrameAnalysisIntervalThresholdMs + 1;

        var cumTime = 0d;

        for (var i = 1; i < _framesAnalysedTimeCount; i++)
        {
            cumTime += IntervalDurationMs(i);
        }

        // Average gap between neighbouring times, newest first; e.g. times 200, 150, 100 ms give
        // (50+50)/2 = 50 ms.
        return cumTime / (_framesAnalysedTimeCount - 1);
    }

    private double IntervalDurationMs(int i)
    {
        return (_framesAnalysedTimes[i - 1] - _framesAnalysedTimes[i])
            .TotalMilliseconds;
    }

    public void RemoveOldest()
    {
        for (var i = _framesAnalysedTimeCount; i < _flushAverageFrameAnalysedDuration; i++)
        {
            _framesAnalysedTimes[i] = _framesAnalysedTimes[i + 1];
        }

        // The shift starts past the oldest counted time (index count - 1), which the decrement
        // drops, so the newest at index 0 stays. Nothing stops the count going below zero if this
        // runs on an empty window.
        _framesAnalysedTimeCount--;
    }

    public void Reset()
    {
        _framesAnalysedTimeCount = 0;
    }
}
