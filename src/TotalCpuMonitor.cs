/*
 * Threshold monitor for total CPU: each sample takes the elapsed average percent of total CPU load
 * and compares it with 75, reporting TotalCpuOverload.
 */
using Gardalor.SelfDiagnostics.Issues;

/// <summary>
/// Провайдер для контроля производительности Процессора
/// </summary>
internal sealed class TotalCpuMonitor : ThresholdIssueMonitor
{
    public TotalCpuMonitor(ConfigSource performanceProvider, ITolerancePolicy timeComparer) 
        : base(performanceProvider, timeComparer, 75, IssueCode.TotalCpuOverload)
    {
    }

    protected override void UpdateCurrentLoad()
    {
        currentLoad = performanceProvider.TotalCpuLoad.ElapsedAveragePercent;
    }
}
