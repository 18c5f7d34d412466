/*
 * Disposable host started with Begin and stopped with Shutdown.
 */
using System;

public interface IServiceHost : IDisposable
{
    void Begin();
    void Shutdown();
}
