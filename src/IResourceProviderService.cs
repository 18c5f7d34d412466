/*
 * Disposable service that hands out resources as ResourceLease objects.
 */
using System;
using Gardalor;

public interface IResourceProviderService : IService, IDisposable
{
    ResourceLease AcquireResource();
}
