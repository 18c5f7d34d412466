/*
 * Measures total processor usage across all CPUs from the Windows "% Processor Time" counter for
 * the _Total instance, as the change between consecutive raw samples.
 */
using System;
using CommonTools;
using System.Diagnostics;


internal class PerformanceCounterCpuSampler: IDisposable
{
	private readonly PerformanceCounter _performanceCounter;
	private CounterSample _lastCounterSample;

	public PerformanceCounterCpuSampler()
	{
		_performanceCounter = new PerformanceCounter
		{
			CategoryName = "Processor",
			CounterName = "% Processor Time",
			InstanceName = "_Total",
			ReadOnly = true
		};
		// Takes a baseline sample so that the first GetCpuUsage call already has an interval to
		// compare against.
		_lastCounterSample = _performanceCounter.NextSample();
	}

	#region Implementation of IDisposable

	public void Dispose()
	{
		_performanceCounter.Dispose();
	}

	#endregion

	public double GetCpuUsage()
	{
		var counterSample = _performanceCounter.NextSample();
		// Usage is computed over the interval since the previous call, then the baseline moves
		// forward and the result is clamped to 0–100.
		var cpuCounter = CounterSample.Calculate(_lastCounterSample, counterSample);
		_lastCounterSample = counterSample;

		return CommonTools.MathComparableUtils<double>.Clamp(cpuCounter, 0.0, 100.0);
	}
}
