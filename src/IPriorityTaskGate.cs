/*
 * Priority-based gate offering an awaitable delay and a synchronous throttle.
 */
using System.Runtime.CompilerServices;

public interface IPriorityTaskGate
{
    ConfiguredTaskAwaitable DelayAsync(int priority);

    void Throttle(int priority);
}
