/*
 * Measures total processor usage from raw WMI performance data for the _Total processor instance.
 * The object is refreshed on each call and its counters are compared against the previous reading.
 */
using System;
using System.Management;
using CommonTools;


internal class WmiCpuSampler: IDisposable
{
	private readonly ManagementObject _managementObject;
	private double _lastPercentProcessorTime;
	private double _lastTimestampSys100Nanoseconds;

	public WmiCpuSampler()
	{
		_managementObject = new ManagementObject("Win32_PerfRawData_PerfOS_Processor.Name='_Total'");
		// Get loads the current property values, and the constructor reads them once to set the
		// baseline for the first GetCpuUsage call.
		_managementObject.Get();
		_lastPercentProcessorTime = GetPercentProcessorTime(_managementObject);
		_lastTimestampSys100Nanoseconds = GetTimestampSys100Ns(_managementObject);
	}

	#region Implementation of IDisposable

	public void Dispose()
	{
		_managementObject.Dispose();
	}

	#endregion

	public double GetCpuUsage()
	{
		_managementObject.Get();

		var percentProcessorTime = GetPercentProcessorTime(_managementObject);
		var timestampSys100Nanoseconds = GetTimestampSys100Ns(_managementObject);

		// Growth of the raw PercentProcessorTime counter is treated as idle time, so usage is one
		// minus its ratio to the elapsed timestamp ticks. A rise of 7,500,000 over 10,000,000
		// ticks gives (1 - 0.75) * 100 = 25.
		var cpuCounter = (1 - (percentProcessorTime - _lastPercentProcessorTime) / (timestampSys100Nanoseconds - _lastTimestampSys100Nanoseconds)) * 100;

		_lastPercentProcessorTime = percentProcessorTime;
		_lastTimestampSys100Nanoseconds = timestampSys100Nanoseconds;

		return CommonTools.MathComparableUtils<double>.Clamp(cpuCounter, 0.0, 100.0);
	}

	private static double GetTimestampSys100Ns(ManagementObject managementObject)
	{
		return Double.Parse(managementObject.Properties["Timestamp_Sys100NS"].Value.ToString());
	}

	private static double GetPercentProcessorTime(ManagementObject managementObject)
	{
		return Double.Parse(managementObject.Properties["PercentProcessorTime"].Value.ToString());
	}
}
