/*
 * Keeps up to size recent timestamps, newest at index 0, and reports the mean gap between
 * neighbours in milliseconds. The array has one spare slot so ShiftRight can push every entry
 * along, and RemoveLatest can pull the tail back after undoing an Add.
 */
using System;

public class TimeIntervalWindow
{
    private readonly int _size;

    private readonly DateTime[] _timestamps;

    private int _count;

    private readonly double _epsilon;

    public TimeIntervalWindow(int size, double epsilon)
    {
        _size = size;
        _timestamps = new DateTime[_size + 1];
        _count = 0;
        _epsilon = epsilon;
    }

    public void Add(DateTime time)
    {
        ShiftRight();
        _timestamps[0] = time;
        if (_count < _size)
        {
            _count++;
        }
    }

    private void ShiftRight()
    {
        for (int i = _size; i > 0; i--)
        {
            _timestamps[i] = _timestamps[i - 1];
        }
    }

    public double GetAverageInterval()
    {
        if (_count == 1)
        {
            // A single entry reports epsilon plus one, so callers comparing against epsilon see it
            // as above.
            return _epsilon + 1.0;
        }

        double sum = 0.0;
        for (int i = 1; i < _count; i++)
        {
            sum += GetInterval(i);
        }

        // Example: stored 300, 100, 0 ms (newest first) gives gaps 200 and 100; the sum of 300
        // divided by 2 is 150.
        return sum / (_count - 1);
    }

    private double GetInterval(int i)
    {
        return (_timestamps[i - 1] - _timestamps[i]).TotalMilliseconds;
    }

    public void RemoveLatest()
    {
        for (int i = 0; i < _size; i++)
        {
            _timestamps[i] = _timestamps[i + 1];
        }

        _count--;
    }

    public void Reset()
    {
        // Only the count is cleared; old slots are ignored until later Adds overwrite them.
        _count = 0;
    }
}
