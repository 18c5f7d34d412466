/*
 * Disposable service whose method creates IVideoDistributorFactory instances.
 */
using System;
using Gardalor;

public interface IVideoDistributorService : IService, IDisposable
{
    IVideoDistributorFactory CreateDistributorFactory();
}
