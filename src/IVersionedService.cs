/*
 * Service that exposes its Version.
 */
using System;
using Gardalor;

public interface IVersionedService : IService
{
    Version Version { get; }
}
