/*
 * Resolves string keys to values, reports whether it is configured, and accepts notifications of
 * config changes.
 */
using System;
using Gardalor.Config;

public interface IConfigResolver : IDisposable
{
    bool IsConfigured();
    string Resolve(string key);
    void NotifyConfigChanged(CommonConfig commonConfig);
}
