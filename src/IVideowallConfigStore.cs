/*
 * Loads, saves and tracks the videowall configuration; loads may return null, saving accepts null,
 * and ConfigChanged signals changes.
 */
using System;
using Gardalor.ClientServer.Videowall;
using JetBrains.Annotations;

public interface IVideowallConfigStore : IDisposable
{
    event Action<VideowallConfig> ConfigChanged;
    [CanBeNull] VideowallConfig LoadConfig();
    [CanBeNull] VideowallConfig GetActiveConfig();
    void SaveConfig([CanBeNull] VideowallConfig config);
}
