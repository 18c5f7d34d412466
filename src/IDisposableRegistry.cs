/*
 * Disposable registry of types whose entries can be released one at a time by Guid or all at once.
 */
using System;

public interface IDisposableRegistry : IDisposable {
    void Register<T>();

    void ReleaseOne(Guid id);

    void Unregister(Guid id);

    void DisposeAll();
}
