/*
 * Disposable worker that also handles channel events and is started through Run.
 */
using System;

public interface ILifecycleWorker : IDisposable, IChannelEvents
{
    void Run();
}
