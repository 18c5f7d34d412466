/*
 * Disposable scope with explicit Open and Close calls.
 */
using System;

public interface IResourceScope : IDisposable
{
    void Open();
    void Close();
}
