/*
 * Disposable service that gives access to the video distributor factory.
 */
using System;
using Gardalor;

public interface IVideoService : IService, IDisposable
{
    IVideoDistributorFactory GetVideoFactory();
}
