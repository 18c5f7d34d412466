/*
 * Named service that can be restarted and is also disposable.
 */
using System;
using Gardalor;
using Gardalor.Logger;

#pragma warning disable 612

public interface INamedService : IService, IDisposable
{
    void Restart();

    string Name { get; }
}
