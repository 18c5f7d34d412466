/*
 * Disposable resource that also exposes an explicit Close call.
 */
using System;

public interface IClosableResource : IDisposable
{
    void Close();
}
