/*
 * Service that exposes a System.Version.
 */
using System;
using Gardalor;

public interface IVersionInfo2 : IService {
    Version Version { get; }

}
