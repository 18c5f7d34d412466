/*
 * Disposable VideowallConfig store with get, default-get and set calls, plus a ConfigChanged event
 * that carries the config.
 */
using System;
using Gardalor.ClientServer.Videowall;

public interface IVideowallConfigStore: IDisposable
{
    event Action<VideowallConfig> ConfigChanged;

    VideowallConfig GetConfig();
    VideowallConfig GetDefaultConfig();
    void SetConfig(VideowallConfig config);
}
