/*
 * Disposable service that gives access to a video distributor factory.
 */
using Gardalor;
using System;

public interface IVideoRendererHost : IService, IDisposable
{
    IVideoDistributorFactory GetDistributorFactory();
}
