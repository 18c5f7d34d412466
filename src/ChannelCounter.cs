/*
 * Two independent counters that several threads can increment, read and reset through Interlocked
 * operations.
 */
using System.Threading;

// ReSharper disable InconsistentNaming
// ReSharper disable MemberCanBePrivate.Global
public class ChannelCounter
{
    private int firstCount;
    private int secondCount;
 
    public void IncrementFirst()
    {
        Interlocked.Increment(ref firstCount);
    }

    public void IncrementSecond()
    {
        Interlocked.Increment(ref secondCount);
    }

    public int GetFirstCount()
    {
        // CompareExchange with 0 and 0 reads the value atomically. It writes only when the value
        // is already 0, so the count is never changed.
        return Interlocked.CompareExchange(ref firstCount, 0, 0);
    }

    public int GetSecondCount()
    {
        return Interlocked.CompareExchange(ref secondCount, 0, 0);
    }

    public void Reset()
    {
        // The two counters are zeroed one after another, so a concurrent increment can land
        // between the two resets.
        Interlocked.Exchange(ref firstCount, 0);
        Interlocked.Exchange(ref secondCount, 0);
    }
}
