/*
 * Holds immutable performance figures and converts a monitor's current snapshot into the
 * client-server PerformanceServerInfo. The snapshot is read once, so the three copied values come
 * from the same reading.
 */
using Gardalor.ClientServer;

public class DataPoint {
	private readonly double _x;

	private readonly double _y;

	public DataPoint(double x, double y) {
		_x = x;
		_y = y;
	}

	public double X {
		get {
			return _x;
		}
	}

	public double Y {
		get {
			return _y;
		}
	}
}

public static class PerformanceInfoExtensions {
	public static PerformanceServerInfo ToPerformanceServerInfo(this INetworkInterfaceMonitor monitor) {
		var snapshot = monitor.InterfaceInfo;
		return new PerformanceServerInfo {
			MacroscopCpu = snapshot.CpuLoad,
			ThreadsCount = snapshot.ThreadsCount,
			MacroscopRam = (int)snapshot.RamUsage,
		};
	}
}

public struct PerformanceSnapshot {
	public readonly double CpuLoad;
	public readonly double RamUsage;
	public readonly int ThreadsCount;

	public PerformanceSnapshot( double cpuLoad, double ramUsage, int threadsCount ) {
		CpuLoad = cpuLoad; RamUsage = ramUsage; ThreadsCount = threadsCount;
	}
}

public struct MemoryUsage {
	public readonly double Value;
	public readonly long Total, Available;

	public MemoryUsage( double value, long total, long available ) {
		Value = value; Total = total; Available = available;
	}
	
	/// <summary>
	/// Example: Total 8000, Available 2000 gives 6000 / 8000 * 100 = 75.0.
	/// </summary>
	public double GetUsedPercent() {
		// Without this guard 0/0 in double would yield NaN.
		if( Total == 0 ) {
			return 0.0;
		}
		return (double)( Total - Available ) / Total * 100.0;
	}
}
