/*
 * Disposable source of videowall configuration with get, default and set operations. It raises an
 * event carrying the new configuration when it changes.
 */
using System;

using Gardalor.ClientServer.Videowall;

public interface IVideowallConfigSource : IDisposable
{
	event Action<VideowallConfig> VideowallConfigChanged;

	VideowallConfig GetVideowallConfig();

	VideowallConfig GetDefaultVideowallConfig();

	void SetVideowallConfig(VideowallConfig config);
}
