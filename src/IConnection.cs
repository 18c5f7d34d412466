/*
 * Disposable connection that can also be closed explicitly through Close.
 */
using System;

public interface IConnection : IDisposable
{
    void Close();
}
