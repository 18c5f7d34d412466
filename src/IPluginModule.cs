/*
 * Named, disposable service with an explicit Shutdown call alongside Dispose.
 */
using System;

using Gardalor;

public interface IPluginModule : IService, IDisposable
{
    void Shutdown();

    string Name { get; }
}
