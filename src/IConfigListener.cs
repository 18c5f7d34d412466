/*
 * Disposable contract with a reload check, a key-to-string lookup and a notification that takes
 * the common config.
 */
using System;
using Gardalor.Config;

public interface IConfigListener : IDisposable
{
	bool ShouldReload();
	string ResolveConfigValue(string key);
	void NotifyConfigChanged(CommonConfig commonConfig);
}
