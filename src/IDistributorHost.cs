/*
 * Disposable service that hands out the video distributor factory.
 */
using System;

using Gardalor;

public interface IDistributorHost : IService, IDisposable
{
    IVideoDistributorFactory GetDistributorFactory();
}
