/*
 * Gets, sets and supplies a default video wall configuration, and raises ConfigChanged with a
 * VideowallConfig. It is disposable.
 */
using System;
using Gardalor.ClientServer.Videowall;

/// <summary>
///     Managing videowalls screens configurations
/// </summary>
public interface IVideowallConfigSource : IDisposable
{
    event Action<VideowallConfig> ConfigChanged;

    VideowallConfig GetCurrentConfig();

    VideowallConfig GetDefaultConfig();

    void SetConfig(VideowallConfig config);
}
