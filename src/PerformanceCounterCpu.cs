/*
 * Reads machine-wide processor load from the "_Total" instance of the Processor "% Processor Time"
 * counter. The constructor stores a baseline sample. Each GetCpuUsage call computes the load over
 * the interval since the previous sample and then keeps the new sample as the next baseline.
 */
using System;
using System.Diagnostics;

using Gardalor;
using CommonTools;

/// <summary>
/// Счетчик производительности, использующий класс <see cref="PerformanceCounter"/>
/// </summary>
internal class PerformanceCounterCpu : IDisposable
{
	private readonly PerformanceCounter _counterOfTotalUse;

	private CounterSample _lastResult;

	public PerformanceCounterCpu()
	{
		this._counterOfTotalUse = new PerformanceCounter
		{
			CategoryName = "Processor",
			CounterName = "% Processor Time",
			InstanceName = "_Total",
			ReadOnly = true
		};

		// Without this baseline, the first GetCpuUsage call would have no earlier sample to
		// compare against.
		this._lastResult = this._counterOfTotalUse.NextSample();
	}

	public void Dispose()
	{
		this._counterOfTotalUse.Dispose();
	}

	/// <summary>
	/// Получить общий % загрузки ЦП
	/// </summary>
	/// <returns>Процент загрузки</returns>
	public double GetCpuUsage()
	{
		CounterSample currentResult = this._counterOfTotalUse.NextSample();
		double cpuUsage = CounterSample.Calculate(this._lastResult, currentResult);

		this._lastResult = currentResult;

		return MathComparableUtils<double>.Clamp(cpuUsage, 0, 100);
	}
}
