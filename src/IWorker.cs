/*
 * A disposable item event source with an explicit Stop operation.
 */
using System;

public interface IWorker : IDisposable, IItemEventSource
{
    void Stop();
}
