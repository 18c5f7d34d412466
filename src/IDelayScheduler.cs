using System;

public interface IDelayScheduler
{
    /// <summary>
    /// Returns a configured awaitable, so callers await it directly rather than treating it as a
    /// Task.
    /// </summary>
    System.Runtime.CompilerServices.ConfiguredTaskAwaitable DelayAsync(Int32 milliseconds);
    void SetTimeout(Int32 milliseconds);
}
