/*
 * Disposable localizer that reports whether it is initialized, maps keys to text and accepts
 * config-change notifications.
 */
using System;
using Gardalor.Config;

public interface ILocalizer: IDisposable  {
	bool IsInitialized();
	string Localize(string key);
	void NotifyConfigChanged(CommonConfig commonConfig);
}
