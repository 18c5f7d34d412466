/*
 * Disposable resource whose acquisition can be started and stopped on demand.
 */
using System;

public interface IResourceLifecycle : IDisposable
{
    void StartAcquisition();

    void StopAcquisition();
}
