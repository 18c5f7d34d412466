/*
 * A service that exposes its version as a System.Version value.
 */
using Gardalor;
using System;

public interface IVersionedService : IService
{
    Version Version { get; }
}
