/*
 * Three concrete monitors share the base timer logic with a fixed limit of 75. They differ only in
 * the issue code and in the reading copied into currentUsage: the process CPU load from
 * InterfaceInfo, the Monitor value, or the Monitor's used percent.
 */
using Gardalor.SelfDiagnostics.Issues;

sealed class ProcessCpuMonitor : ResourceUsageMonitor
{
    public ProcessCpuMonitor(INetworkInterfaceMonitor performanceProvider, ITimeWindowChecker timeComparer)
        : base(performanceProvider, timeComparer, 75, IssueCode.ProcessCpuOverload)
    {
    }

    protected override void ReadUsage()
    {
        currentUsage = usageProvider.InterfaceInfo.CpuLoad;
    }
}

sealed class TotalCpuMonitor : ResourceUsageMonitor
{
    public TotalCpuMonitor(INetworkInterfaceMonitor performanceProvider, ITimeWindowChecker timeComparer)
        : base(performanceProvider, timeComparer, 75, IssueCode.TotalCpuOverload)
    {
    }

    protected override void ReadUsage()
    {
        currentUsage = usageProvider.Monitor.Value;
    }
}

sealed class TotalMemoryMonitor : ResourceUsageMonitor
{
    public TotalMemoryMonitor(INetworkInterfaceMonitor performanceProvider, ITimeWindowChecker timeComparer)
        : base(performanceProvider, timeComparer, 75, IssueCode.TotalMemoryOverload)
    {
    }

    protected override void ReadUsage()
    {
        // The percentage is compared with the same limit of 75 as the CPU readings.
        double usagePercent = usageProvider.Monitor.GetUsedPercent();
        currentUsage = usagePercent;
    }
}
