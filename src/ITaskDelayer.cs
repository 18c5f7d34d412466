/// <summary>
/// Delay abstraction so code that waits can swap the real timing in tests; DelayAsync returns a
/// configured awaitable.
/// </summary>
public interface ITaskDelayer
{
    System.Runtime.CompilerServices.ConfiguredTaskAwaitable DelayAsync(int millisecondsTimeout);
    void Sleep(int millisecondsTimeout);
}
