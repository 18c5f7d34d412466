using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.NetworkInformation;

/// <summary>
/// Reads the load of the process and the machine when asked: each read covers the time since the
/// previous read of the same figure. Physical memory comes from the runtime's "Mono Memory"
/// counters; the interfaces' byte rates from System.Net.NetworkInformation.
/// </summary>
internal class NetworkInterfaceMonitor : INetworkInterfaceMonitor
{
	private readonly object _sync = new object();
	private readonly ProcessCpuSampler _processSampler = new ProcessCpuSampler();
	private readonly PerformanceCounterCpuSampler _totalCpuSampler = new PerformanceCounterCpuSampler();
	private readonly PerformanceCounter _totalMemory = new PerformanceCounter("Mono Memory", "Total Physical Memory", true);
	private readonly PerformanceCounter _availableMemory = new PerformanceCounter("Mono Memory", "Available Physical Memory", true);
	// Bytes sent and received per interface id at the previous read, and when it was.
	private readonly Dictionary<string, long[]> _lastBytes = new Dictionary<string, long[]>();
	private DateTime _lastBytesTime = DateTime.UtcNow;

	/// <summary>
	/// The process: its CPU share since the previous read, private memory in megabytes, threads.
	/// </summary>
	public PerformanceSnapshot InterfaceInfo
	{
		get
		{
			lock (_sync)
			{
				var sample = _processSampler.Sample();
				return new PerformanceSnapshot(sample.CpuLoad, sample.RamUsage, sample.ThreadCount);
			}
		}
	}

	/// <summary>
	/// The machine: CPU load in percent since the previous read, physical memory in bytes.
	/// </summary>
	public MemoryUsage Monitor
	{
		get
		{
			lock (_sync)
			{
				return new MemoryUsage(_totalCpuSampler.GetCpuUsage(), _totalMemory.RawValue, _availableMemory.RawValue);
			}
		}
	}

	/// <summary>
	/// Bytes per second sent and received by each interface that is up, since the previous read.
	/// </summary>
	public Dictionary<NetworkInterface, InterfaceStatus> InterfaceStatuses
	{
		get
		{
			lock (_sync)
			{
				var now = DateTime.UtcNow;
				var seconds = Math.Max((now - _lastBytesTime).TotalSeconds, 0.001);
				var statuses = new Dictionary<NetworkInterface, InterfaceStatus>();
				foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
				{
					if (networkInterface.OperationalStatus != OperationalStatus.Up)
						continue;
					var statistics = networkInterface.GetIPv4Statistics();
					var bytes = new[] { statistics.BytesSent, statistics.BytesReceived };
					long[] last;
					if (!_lastBytes.TryGetValue(networkInterface.Id, out last))
						last = bytes;
					_lastBytes[networkInterface.Id] = bytes;
					statuses.Add(networkInterface, new InterfaceStatus
					{
						BytesSentPerSecond = (long)((bytes[0] - last[0]) / seconds),
						BytesReceivedPerSecond = (long)((bytes[1] - last[1]) / seconds)
					});
				}
				_lastBytesTime = now;
				return statuses;
			}
		}
	}

	public void Dispose()
	{
		_processSampler.Dispose();
		_totalCpuSampler.Dispose();
		_totalMemory.Dispose();
		_availableMemory.Dispose();
	}
}
