/*
 * Computes this process's CPU load as the processor time it consumed per unit of wall-clock time
 * between calls, normalized by the processor count. It also reports private memory in MiB and the
 * thread count.
 */
using System;
using System.Diagnostics;


internal class ProcessCpuSampler: IDisposable
{
	private readonly Process _process;
	private TimeSpan _lastTotalProcessorTime;
	private DateTime _lastSampleTime;

	public ProcessCpuSampler()
	{
		_process = Process.GetCurrentProcess();
		_lastTotalProcessorTime = _process.TotalProcessorTime;
		_lastSampleTime = DateTime.UtcNow;
	}

	#region Implementation of IDisposable

	public void Dispose()
	{
		_process.Dispose();
	}

	#endregion

	public PerformanceSample Sample()
	{
		// Process caches its property values until Refresh, so without this call the deltas would
		// stay zero.
		_process.Refresh();

		var totalProcessorTime = _process.TotalProcessorTime;
		var sampleTime = DateTime.UtcNow;

		var elapsedProcessorMs = (totalProcessorTime - _lastTotalProcessorTime).TotalMilliseconds;
		var elapsedWallMs = (sampleTime - _lastSampleTime).TotalMilliseconds;
		// For example, 500 ms of CPU over 1000 ms of wall time on 2 processors gives
		// 500/1000*100/2 = 25.
		var cpuLoad = elapsedProcessorMs / elapsedWallMs * 100.0 / Environment.ProcessorCount;

		_lastTotalProcessorTime = totalProcessorTime;
		_lastSampleTime = sampleTime;

		var clampedCpuLoad = CommonTools.MathComparableUtils<double>.Clamp(cpuLoad, 0.0, 100.0);
		var ramUsageMb = _process.PrivateMemorySize64 / (1024.0 * 1024.0);
		var threadCount = _process.Threads.Count;

		return new PerformanceSample(clampedCpuLoad, ramUsageMb, threadCount);
	}
}
