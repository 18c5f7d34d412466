using System;
using System.Management;

using Gardalor;
using CommonTools;

/// <summary>
/// Счетчик производительности, использующий класс <see cref="ManagementObject"/>
/// </summary>
internal class WmiCpuCounter : IDisposable
{
	private readonly ManagementObject _management;
	private double _lastSysTime;
	private double _lastIdleTime;

	/// <summary>
	/// Reads an initial baseline so the first GetCpuUsage call has previous values to diff against.
	/// </summary>
	public WmiCpuCounter()
	{
		this._management = new ManagementObject("Win32_PerfRawData_PerfOS_Processor.Name='_Total'");
		this._management.Get();
		this._lastSysTime = GetPercentProcessorTime(this._management);
		this._lastIdleTime = GetTimestampSys100Ns(this._management);
	}

	public void Dispose()
	{
		this._management.Dispose();
	}

	/// <summary>
	/// Получить общий % загрузки ЦП
	/// </summary>
	/// <remarks>Формула расчета загрузки ЦП на примере одного ядра, выясненная из значений
	/// счетчиков Windows:
	/// (1 - no_idle / no_total) * 100</remarks>
	/// <returns>Процент загрузки</returns>
	public double GetCpuUsage()
	{
		// Get re-reads the raw values. Without it, the properties keep returning the same numbers.
		this._management.Get();
		double currentCounter = GetPercentProcessorTime(this._management);
		double currentTimestamp = GetTimestampSys100Ns(this._management);
		double total = currentTimestamp - this._lastIdleTime;

		// A counter delta of 2,000,000 over a timestamp delta of 10,000,000 gives (1 - 0.2) * 100
		// = 80.
		double cpuUsage = (1 - (currentCounter - this._lastSysTime) / (total)) * 100;

		this._lastSysTime = currentCounter;
		this._lastIdleTime = currentTimestamp;

		// Raw deltas can fall outside 0..100, so the result is clamped to that range.
		return MathComparableUtils<double>.Clamp(cpuUsage, 0, 100);
	}

	private static double GetTimestampSys100Ns(ManagementObject management)
	{
		return double.Parse(management.Properties["Timestamp_Sys100NS"].Value.ToString());
	}

	private static double GetPercentProcessorTime(ManagementObject management)
	{
		return double.Parse(management.Properties["PercentProcessorTime"].Value.ToString());
	}
}
