/*
 * Disposable service with a name and a Close method.
 */
using System;
using Gardalor;

#pragma warning disable 1591
#pragma warning disable 1591
public interface INamedService :
    IService,
    IDisposable
{
    void Close();

    string Name { get; }
}
#pragma warning restore 1591
