/*
 * Disposable service exposing a shutdown call.
 */
using System;

public interface IShutdownService : Gardalor.IService, IDisposable
{
	void Shutdown();
}
