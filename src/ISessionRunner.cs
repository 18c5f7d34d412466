/*
 * Disposable IEventSource whose only declared member is a parameterless Start.
 */
using Gardalor.Config;
using System;

public interface ISessionRunner : IDisposable, IEventSource
{
    void Start();
}
