using System;

/// <summary>
/// Defines a disposable event source that must be started explicitly.
/// </summary>
public interface IRunnableService : IDisposable, IEventSource
{
    void Start();
}
