/*
 * Disposable watcher for config changes, with key lookup and change notification from a
 * CommonConfig.
 */
using System;
using Gardalor.Config;

public interface IConfigWatcher : IDisposable
{
    bool HasChanges();
    string GetConfigValue(string key);
    void NotifyConfigChanged(CommonConfig commonConfig);
}
