/*
 * Keeps a sliding window of recent timestamps, newest at index 0, and reports the mean gap between
 * neighbours in milliseconds. RemoveLastFrame undoes the latest Push, and Reset empties the window
 * without clearing the array.
 */
using System;

public class Deltas8ByLast
{
    private readonly int dataSize;
    private readonly DateTime[] times;
    private int length;
    private readonly double defaultValue;

    public Deltas8ByLast(int size, double defaultValue)
    {
        dataSize = size;
        // One slot beyond the window holds the stamp that the latest Push moved out of the window,
        // so RemoveLastFrame can shift it back.
        times = new DateTime[dataSize + 1];
        length = 0;
        this.defaultValue = defaultValue;
    }

    public void Push(DateTime time)
    {
        Shift();
        times[0] = time;
        if (length < dataSize)
        {
            length++;
        }
    }

    private void Shift()
    {
        for (var i = dataSize; i > 0; i--)
        {
            times[i] = times[i - 1];
        }
    }

    public double AverageIntervalMs()
    {
        if (length == 1)
        {
            // A single stamp has no gap, so the result is defaultValue + 1, which is just above
            // the default.
            return defaultValue + 1;
        }
        var summ = 0.0;
        // Stamps pushed at 0, 40 and 100 ms give gaps 60 and 40, so the mean is 50.
        for (var i = 1; i < length; i++)
        {
            summ += GetDelta(i);
        }
        return summ / (length - 1);
    }

    private double GetDelta(int position)
    {
        return (times[position - 1] - times[position]).TotalMilliseconds;
    }

    public void RemoveLastFrame()
    {
        for (var i = 0; i < dataSize; i++)
        {
            times[i] = times[i + 1];
        }
        length--;
    }

    public void Reset()
    {
        length = 0;
    }
}
