/*
 * Disposable service whose OpenSession returns a video distributor factory.
 */
using System;
using Gardalor;

public interface IVideoDistributorService : IService, IDisposable
{
    IVideoDistributorFactory OpenSession();
}
