/*
 * Disposable resource that offers an explicit Close alongside Dispose.
 */
using System;

public interface IClosableResource : IDisposable
{
    void Close();
}
