/// <summary>
/// Converts a monitor's current per-process sample into the client-server info object, truncating
/// RAM usage toward zero to an int.
/// </summary>
public static class PerformanceServerInfoExtensions
{
	public static Gardalor.ClientServer.PerformanceServerInfo ToServerInfo(this IPerformanceMonitor performanceInfoProvider)
	{
		var serverInfo = performanceInfoProvider.CurrentSample;

		return new Gardalor.ClientServer.PerformanceServerInfo
		{
			MelneDorCpu = serverInfo.CpuLoad,
			ThreadsCount = serverInfo.ThreadCount,
			MelneDorRam = (int)serverInfo.RamUsage
		};
	}
}
