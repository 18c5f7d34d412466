/*
 * Contract for an awaitable millisecond delay, plus a setter taking a delay value.
 */
using System.Runtime.CompilerServices;

public interface IAsyncDelayer
{
    ConfiguredTaskAwaitable DelayAsync(int milliseconds);
    void SetDelay(int milliseconds);
}
