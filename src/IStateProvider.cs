using System;
using Gardalor;

/// <summary>
/// Defines a disposable service that returns a video distributor factory as its state store.
/// </summary>
public interface IStateProvider : IService, IDisposable
{
    IVideoDistributorFactory GetStateStore();
}
