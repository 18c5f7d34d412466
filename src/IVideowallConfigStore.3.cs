/*
 * Disposable store for one videowall configuration, with get, default and set calls and an event
 * raised with a changed config.
 */
using System;

using Gardalor.ClientServer.Videowall;

public interface IVideowallConfigStore : IDisposable
{
    event Action<VideowallConfig> ConfigChanged;

    VideowallConfig GetConfig();

    VideowallConfig GetDefaultConfig();

    void SetConfig(VideowallConfig videowallConfigV2);
}
