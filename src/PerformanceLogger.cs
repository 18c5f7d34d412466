/*
 * Once started, writes one tab-separated line of total CPU, process CPU, memory and thread count
 * to a "Performance" log each minute, using a timer from the core scheduler. The timer is created
 * on the first Start and then reused. The logger and monitor are created on the first tick, which
 * also writes the header. Start and Stop return at once when performance counters are disabled.
 */
using Gardalor;
using Gardalor.Config;
using System;

public class PerformanceLogger
{
    private IPeriodicTask cpuCounter;
    private IMcLogger logger;
    private INetworkInterfaceMonitor monitor;
    public void Start()
    {
        if (DebugParams.Instance.DebugServerParams.DisablePerformanceCounters) return;
        if (cpuCounter == null)
        {
            var scheduler = ApplicationHost.CoreServices.GetTimerScheduler();
            cpuCounter = scheduler.ScheduleTimer(new TimeSpan(0, 1, 0), SDKCommon.DefaultPluginDispatcherPriority, OnElapsed, ApplicationHost.Instance);
        }
        cpuCounter.Start();
    }
    public void Stop()
    {
        if (DebugParams.Instance.DebugServerParams.DisablePerformanceCounters) return;
        cpuCounter.Stop();
    }
    private void InitLogger()
    {
        try
        {
            if (logger == null)
            {
                monitor = ApplicationHost.CoreServices.GetInterfaceMonitor();
                LogHost.CreateLogger("Performance", "%m%n");
                logger = LogHost.GetLogger2("Performance");
                logger.LogInfo("DateTime\tTotal,%\tProc,%\tPrv,Mb\tGC,Mb\tThreads");
            }
            var totalUsage = monitor.Monitor;
            var processUsage = monitor.InterfaceInfo;
            // GC memory is divided twice by 1024 using integer division, so 3,500,000 bytes shows
            // as 3.
            logger.LogInfo(string.Format("{0}\t{1:F1}\t{2:F1}\t{3}\t{4}\t{5}", DateTime.Now, totalUsage.Value, processUsage.CpuLoad,
              (int)processUsage.RamUsage, GC.GetTotalMemory(false) / 1024 / 1024, processUsage.ThreadsCount));
        }
        catch (Exception ex)
        {
            // If setup fails before logger is assigned, logger stays null and the next tick
            // retries the setup.
            LogHost.LogException(ex, "");
        }
    }
    private void OnElapsed(object sender, EventArgs e)
    {
        InitLogger();
    }
}
