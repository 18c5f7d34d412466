/*
 * Service contract that exposes a version.
 */
using System;

using Gardalor;


public interface IVersionProvider : IService
{
    Version Version { get; }
}
