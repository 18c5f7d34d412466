/*
 * Disposable videowall config source that gives current and default configs, applies a config, and
 * raises ConfigChanged with a VideowallConfig argument.
 */
using System;
using Gardalor.ClientServer.Videowall;

public interface IVideowallConfigSource : IDisposable
{
	event Action<VideowallConfig> ConfigChanged;
	VideowallConfig GetCurrentConfig();
	VideowallConfig GetDefaultConfig();
	void ApplyConfig(VideowallConfig config);
}
