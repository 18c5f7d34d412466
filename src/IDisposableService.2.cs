/*
 * Disposable service whose OpenSession returns an IVideoDistributorFactory.
 */
using System;
using Gardalor;

public interface IDisposableService : IService, IDisposable
{
    IVideoDistributorFactory OpenSession();
}
