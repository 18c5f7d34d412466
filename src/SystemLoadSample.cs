/*
 * Holds a machine-wide CPU load with total and free memory figures and derives the used-memory
 * percentage.
 */
using CommonTools;


public struct SystemLoadSample
{
	public readonly double CpuLoad;
	public readonly long TotalMemory;
	public readonly long freeMemory;

	public SystemLoadSample(double cpuLoad, long totalMemory, long freeMemory)
	{
		CpuLoad = cpuLoad;
		TotalMemory = totalMemory;
		this.freeMemory = freeMemory;
	}

	public double GetMemoryUsagePercent()
	{
		if (TotalMemory == 0)
			return 0.0;

		// For example, a total of 8000 and free memory of 2000 give 6000/8000*100 = 75, while a
		// zero total returns 0 to avoid dividing by zero.
		return (double)(TotalMemory - freeMemory) / TotalMemory * 100.0;
	}
}
