/*
 * Disposable service handle that reports its current ServiceHandleState.
 */
using System;
using Gardalor;

public interface IServiceHandle : IService, IDisposable
{
    ServiceHandleState GetState();
}
