public struct CpuUsageSnapshot
{
	public readonly double CpuPercent;
	public readonly long TotalTicks;
	public readonly long IdleTicks;

	public CpuUsageSnapshot(double cpu, long totalTicks, long idleTicks)
	{
		this.CpuPercent = cpu;
		this.TotalTicks = totalTicks;
		this.IdleTicks = idleTicks;
	}

	/// <summary>
	/// Returns 0 when TotalTicks is 0, so there is no division by zero. With total 200 and idle 50
	/// the result is 75.
	/// </summary>
	public double ComputeBusyPercent()
	{
		if (this.TotalTicks == 0)
		{
			return 0;
		}

		return (double)(this.TotalTicks - this.IdleTicks) / this.TotalTicks * 100;
	}
}
