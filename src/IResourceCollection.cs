/*
 * Disposable collection in which resources are acquired by type, released or unregistered by Guid,
 * or cleared.
 */
using System;
using Gardalor;

public interface IResourceCollection : IDisposable
{
    void Clear();
    void Acquire<T>();
    void Unregister(Guid id);
    void Release(Guid id);
}
