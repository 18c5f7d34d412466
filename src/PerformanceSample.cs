/// <summary>
/// Immutable snapshot of a process's CPU load, memory use and thread count.
/// </summary>
public struct PerformanceSample
{
	public readonly double CpuLoad;
	public readonly double RamUsage;
	public readonly int ThreadCount;

	public PerformanceSample(double cpuLoad, double ramUsage, int threadCount)
	{
		CpuLoad = cpuLoad;
		RamUsage = ramUsage;
		ThreadCount = threadCount;
	}
}
