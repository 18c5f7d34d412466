/*
 * A disposable component with an enabled check, a key-based string lookup and a callback for
 * configuration changes.
 */
using System;
using Gardalor.Config;

public interface IConfigurable:IDisposable
{
        bool IsEnabled();
        string GetValue(string key);
        void NotifyConfigChanged(CommonConfig commonConfig);
}
