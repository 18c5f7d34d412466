/*
 * Videowall configuration holder: read the current or default config, set a new one, and subscribe
 * to ConfigChanged.
 */
using System;
using Gardalor.ClientServer.Videowall;

public interface IVideowallConfigService : IDisposable
{
    event Action<VideowallConfig> ConfigChanged;
    VideowallConfig GetConfig();
    VideowallConfig GetDefaultConfig();
    void SetConfig(VideowallConfig config);
}
