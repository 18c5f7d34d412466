/*
 * Reads CPU load, physical memory load and CPU count, each through a Try method that reports
 * failure by its return value and leaves the output at 0.
 */
using System;
using System.Diagnostics;
using Gardalor.PlatformDependent.SystemDeviceInfo.Exceptions;

[Obsolete("Вместо этого класса используйте IPerformanceCountersFactory.")]
internal static class PerformanceCountersHelper
{
	/// <summary>
	/// Created on the first CPU read and reused, because a rate counter needs an earlier sample; a
	/// new counter's first NextValue returns 0.
	/// </summary>
	private static PerformanceCounter _processorPerfomanceCounter;

	public static bool TryGetCpuUsage(out int percentLoad)
	{
		percentLoad = 0;

		try
		{
			if (_processorPerfomanceCounter == null)
			{
				_processorPerfomanceCounter =
					new PerformanceCounter
						{
							CategoryName = "Processor",
							CounterName = "% Processor Time",
							InstanceName = "_Total",
						};
			}
			var loadFloat = _processorPerfomanceCounter.NextValue();
			percentLoad = (int)loadFloat;
			// Clamped to 0..100 after the cast truncates, so 57.9 becomes 57.
			percentLoad = Math.Max(0, percentLoad);
			percentLoad = Math.Min(100, percentLoad);

			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	public static bool TryGetMemoryUsage(out int percentLoad)
	{
		percentLoad = 0;

		try
		{
			MemoryStatus memoryStatus = AnalystRegistry.Current.GetHardwareMonitor().GetSystemPerformance().MemoryStatus;
			var totalMemory = memoryStatus.TotalPhysical;
			var availableMemory = memoryStatus.AvailablePhysical;
			var usedMemory = totalMemory - availableMemory;
			// Percent used; e.g. a total of 8000 and 2000 available gives 6000*100/8000 = 75.
			percentLoad = (int)(usedMemory * 100.0 / totalMemory);
			percentLoad = Math.Max(0, percentLoad);
			percentLoad = Math.Min(100, percentLoad);

			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	public static bool TryGetCpuCount(out int cpuCount)
	{
		cpuCount = 0;

		try
		{
			IFrameCounters counters = AnalystRegistry.Current.GetSystemDeviceInfo().GetCpuInfo();
			// Only CpuInfoException is caught; any other exception propagates to the caller.
			cpuCount = counters.GetCpuCount();

			return true;
		}
		catch (CpuInfoException)
		{

		}

		return false;
	}
}
