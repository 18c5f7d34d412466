/*
 * Service exposing a single read-only System.Version value.
 */
using System;
using Gardalor;

public interface IVersionService : IService
{
    Version Version { get; }
}
