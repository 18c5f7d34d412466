/*
 * Disposable watcher that reports whether it is enabled, maps a string key to a string, and
 * accepts a changed CommonConfig.
 */
using System;

public interface IConfigWatcher : IDisposable
{
    bool IsEnabled();
    string Translate(string key);
    void NotifyConfigChanged(Gardalor.Config.CommonConfig commonConfig);
}
