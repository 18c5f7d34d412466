public interface IWorkerQueue
{
    /// <summary>
    /// ConfiguredTaskAwaitable means ConfigureAwait has already been applied, so callers await the
    /// result directly. That type has no ConfigureAwait of its own, so the context choice cannot be
    /// changed at the call site.
    /// </summary>
    System.Runtime.CompilerServices.ConfiguredTaskAwaitable DelayAsync(int milliseconds);
    void ProcessItem(int index);
}
