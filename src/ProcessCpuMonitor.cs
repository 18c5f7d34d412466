/*
 * Threshold monitor for this process's CPU: each sample takes the elapsed average CPU percent of
 * the process and compares it with 75, reporting ProcessCpuOverload.
 */
using Gardalor.SelfDiagnostics.Issues;

/// <summary>
/// Провайдер для контроля производительности Процессора
/// </summary>
internal sealed class ProcessCpuMonitor : ThresholdIssueMonitor
{
    public ProcessCpuMonitor(ConfigSource performanceProvider, ITolerancePolicy timeComparer) 
        : base(performanceProvider, timeComparer, 75, IssueCode.ProcessCpuOverload)
    {
    }

    protected override void UpdateCurrentLoad()
    {
        currentLoad = performanceProvider.ProcessCpuLoad.ElapsedAveragePercent;
    }
}
