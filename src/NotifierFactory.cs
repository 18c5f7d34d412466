/*
 * Static methods build self-diagnostics notifiers, wire in their helper objects and return each
 * one as an IReleasableResource for the caller to own and release. Monitors driven by time take
 * the interface monitor from ApplicationHost.CoreServices and a fresh TimeComparer. Channel-based
 * monitors receive the caller's config readers and channel provider, together with a
 * RealTimeEventDistributor built over that same provider. Only CreateProcessLoadNotifier can
 * return null, so its callers must check the result.
 */
using System;
using System.Linq;
using Gardalor;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.RealTimeFrameProviding;
using Gardalor.SelfDiagnostics;

public class NotifierFactory
{
    public static IReleasableResource CreateDefaultNotifier()
    {
        return new ArchiveThinningChecker(new ThinningDepthSource());
    }
    
    /// <summary>
    /// Builds a TotalCpuMonitor with the same wiring as CreateClockedNotifier.
    /// </summary>
    public static IReleasableResource CreateSystemClockNotifier()
    {
        var networkInterfaceMonitor = 
            ApplicationHost.CoreServices
                .GetInterfaceMonitor();

        var timeComparer = new TimeComparer();

        return new TotalCpuMonitor(networkInterfaceMonitor, timeComparer);
    }
    
    /// <summary>
    /// The caller supplies the resolver, and a new ServerInfoAnalyzer is made for each call.
    /// </summary>
    public static IReleasableResource CreateChannelNotifier(IServerInfoResolver serverInfoResolver)
    {
        var serverInfoAnalyzer = new ServerInfoAnalyzer();

        return new ArchiveStatusChecker(serverInfoResolver, serverInfoAnalyzer);
    }
    
    public static IReleasableResource CreateServerDeviceLostConnectionIssueNotifier(
        IChannelsConfigReader channelsConfigReader, 
        IRtChannelsProvider rtChannelsProvider)
    {
        var timeComparer = new TimeComparer(); 
        
        // Each call builds its own distributor over the given provider, so notifiers made by
        // separate calls never share one.
        var eventDistributor = new RealTimeEventDistributor(rtChannelsProvider, true);
        
        return new DeviceConnectionMonitor(channelsConfigReader, rtChannelsProvider, eventDistributor, timeComparer);
    }
    
    public static IReleasableResource CreateVideoAnalyticsServerConnectionLostIssueNotifier(
        IChannelsConfigReader channelsConfigReader, 
        IRtChannelsProvider rtChannelsProvider,
        IServersConfigReader serversConfigReader)
    {
        // Unlike the device monitors, this one gets no TimeComparer and also takes the servers
        // config reader.
        var eventDistributor = new RealTimeEventDistributor(rtChannelsProvider, true);
        
        return new VideoAnalyticsServerMonitor(
            channelsConfigReader, 
            rtChannelsProvider, 
            eventDistributor,
            serversConfigReader);
    }
    
    public static IReleasableResource CreatePluginIssueNotifier(
        IChannelsConfigReader channelsConfigReader,
        IRtChannelsProvider rtChannelsProvider)
    {
        var eventDistributor = new RealTimeEventDistributor(rtChannelsProvider, true);
        
        return new PluginIssueNotifier(channelsConfigReader, rtChannelsProvider, eventDistributor);
    }
    
    public static IReleasableResource CreateClockedNotifier()
    {
        var networkInterfaceMonitor = 
            ApplicationHost.CoreServices
                .GetInterfaceMonitor();

        var timeComparer = new TimeComparer();

        return new TotalCpuMonitor(networkInterfaceMonitor, timeComparer);
    }
    
    /// <summary>
    /// Creates the monitor only when one of two expected processes is running.
    /// </summary>
    public static IReleasableResource CreateProcessLoadNotifier()
    {
        var processProvider = new ProcessProvider();
 
        var processes = processProvider.RunningProcesses;
        
        var processName = string.Empty;

        // Names are lowercased with the invariant culture and must match in full. The server
        // process name is checked first, so if both processes run, it wins.
        if (processes.Any(p => p.ProcessName.ToLowerInvariant().Equals("macroscopserver")))
        {
            processName = "macroscopserver";
        }
        else if (processes.Any(p => p.ProcessName.ToLowerInvariant().Equals("macroscop")))
        {
            processName = "macroscop";
        }

        // If neither process is found, the method logs an error and returns null instead of a
        // resource.
        if (string.IsNullOrEmpty(processName))
        {
            SelfDiagnosticsLog.Logger.LogError("It was failed to create a notifier to define the diagnostics of the process load");
            return null;
        }

        var networkInterfaceMonitor = ApplicationHost.CoreServices
            .GetInterfaceMonitor();

        var timeComparer = new TimeComparer();

        // The process name found above only gates whether the monitor is created. It is not passed
        // to the monitor.
        return new ProcessCpuMonitor(networkInterfaceMonitor, timeComparer);
    }
    
    /// <summary>
    /// Same wiring as the CPU monitors, but it builds a TotalMemoryMonitor.
    /// </summary>
    public static IReleasableResource CreateTimedNotifier()
    {
        var networkInterfaceMonitor = 
            ApplicationHost.CoreServices
                .GetInterfaceMonitor(); 
        
        var timeComparer = new TimeComparer();

        return new TotalMemoryMonitor(networkInterfaceMonitor, timeComparer);
    }
    
    public static IReleasableResource CreateServerDeviceUnauthorizedIssueNotifier(IChannelsConfigReader channelsConfigReader, IRtChannelsProvider rtChannelsProvider)
    {
        var timeComparer = new TimeComparer();
        
        var eventDistributor = new RealTimeEventDistributor(rtChannelsProvider, true);
        
        return new UnauthorizedDeviceMonitor(channelsConfigReader, rtChannelsProvider, eventDistributor, timeComparer);
    }
    
    /// <summary>
    /// Combines a file transaction manager with an event log factory, which acts as the crash
    /// report store.
    /// </summary>
    public static IReleasableResource CreateStorageNotifier()
    {
        var fileTransactionManager = new FileTransactionManager();
        
        var crashReportStore = new EventLogsFactory();
        
        return new ApplicationCrashDetector(fileTransactionManager, crashReportStore);
    }
}
