/*
 * Disposable tracker that registers by type, and cancels or releases items by id or releases all
 * of them.
 */
using System;

public interface IResourceTracker : IDisposable
{
    void Register<T>();
    void CancelById(Guid id);
    void ReleaseById(Guid id);
    void ReleaseAll();
}
