/*
 * Offers an awaitable delay in milliseconds and a separate setter for a delay value.
 */
using CommonTools;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

public interface ISequenceWaiter
{
    ConfiguredTaskAwaitable DelayAsync(int millisecondsDelay);
    void SetDelay(int millisecondsDelay);
}
