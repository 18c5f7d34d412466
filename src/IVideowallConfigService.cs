/*
 * Disposable service that gets, sets and supplies a default video wall config, with a change event
 * that carries a VideowallConfig.
 */
using System;
using Gardalor.ClientServer.Videowall;

public interface IVideowallConfigService : IDisposable
{
    event Action<VideowallConfig> VideowallConfigChanged;
    VideowallConfig GetConfig();
    VideowallConfig GetDefaultConfig();
    void SetConfig(VideowallConfig config);
}
