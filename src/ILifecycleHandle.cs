/*
 * Disposable handle with explicit Start and Stop calls.
 */
using System;

public interface ILifecycleHandle : IDisposable
{
    void Start();
    void Stop();
}
