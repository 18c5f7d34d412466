/*
 * Disposable provider for videowall config: gets the current or default config, sets it, and
 * raises ConfigChanged.
 */
using System;
using Gardalor.ClientServer.Videowall;

public interface IVideowallConfigProvider : IDisposable
{
    event Action<VideowallConfig> ConfigChanged;
    VideowallConfig GetConfig();
    VideowallConfig GetDefaultConfig();
    void SetConfig(VideowallConfig value);
}
