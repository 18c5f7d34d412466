/*
 * Disposable service with a Name and an explicit Shutdown call alongside Dispose.
 */
using Gardalor;
using System;

public interface INamedDisposableService : IService, IDisposable
{

	void Shutdown();
    String Name { get; }
}
