/*
 * Disposable store for a videowall config: it gets the current or default config, sets a new one,
 * and raises a change event.
 */
using Gardalor.ClientServer.Videowall;
using System;

public interface IVideowallConfigStore : IDisposable
{
    event Action<VideowallConfig> ConfigChanged;

    VideowallConfig GetConfig();
    VideowallConfig GetDefaultConfig();
    void SetConfig(VideowallConfig config);
}
