/*
 * Disposable scope that exposes ISourceEvents and can be detached.
 */
using System;

public interface IEventSourceScope : IDisposable, ISourceEvents
{
    void Detach();
}
