/*
 * Disposable resource that also offers an explicit Close operation.
 */
using System;

public interface ICloseableResource : IDisposable
{
    void Close();
}
