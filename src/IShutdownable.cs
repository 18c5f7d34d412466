/*
 * A disposable type that also declares separate Close and Release operations.
 */
using System;

public interface IShutdownable : IDisposable
{
    void Close();
    void Release();
}
