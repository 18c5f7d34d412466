/*
 * Threshold monitor for total memory: each sample takes used RAM in megabytes as the load, so the
 * threshold of 75 is compared with a megabyte count, and TotalMemoryOverload is reported.
 */
using Gardalor.SelfDiagnostics.Issues;
using Gardalor.Video.StatisticCollection;

/// <summary>
/// Провайдер для контроля производительности ОЗУ
/// </summary>
internal sealed class TotalMemoryMonitor : ThresholdIssueMonitor
{
    public TotalMemoryMonitor(ConfigSource performanceProvider, ITolerancePolicy timeComparer)
        : base(performanceProvider, timeComparer, 75, IssueCode.TotalMemoryOverload)
    {
    }

    protected override void UpdateCurrentLoad()
    {
        var memoryInMbUsed = performanceProvider.TotalRamPresense.UsedRamInMb;
        currentLoad = memoryInMbUsed;
    }
}
