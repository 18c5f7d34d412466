/*
 * Disposable source of data handles, acquired either with an optional wait flag or with a timeout.
 */
using System;

public interface IFrameHandleSource : IDisposable
{
    IDataHandle AcquireView(bool wait = true);

    IDataHandle AcquireView(int timeout);
}
