/*
 * Disposable tracker that reports pending config changes, reads values by key and is told about a
 * new common config.
 */
using System;

public interface IConfigChangeTracker : IDisposable
{
    bool HasPendingChanges();

    string GetValue(string key);

    void NotifyConfigChanged(Gardalor.Config.CommonConfig commonConfig);
}
