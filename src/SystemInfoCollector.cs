/*
 * Gathers server and hardware facts for telemetry through the injected resolver and service hub.
 * Each getter wraps a single query in try/catch and logs any exception through TelemetryLog. It
 * then returns a fallback value, so query exceptions never reach the caller. The getters share
 * only the two injected dependencies and can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Telemetry.Models;

internal class SystemInfoCollector
{
    private readonly IServerInfoResolver serverInfoResolver;
    private readonly IServiceFactoryHub serviceFactoryHub;

    public SystemInfoCollector(IServerInfoResolver serverInfoResolver, IServiceFactoryHub serviceFactoryHub)
    {
        this.serverInfoResolver = serverInfoResolver;
        this.serviceFactoryHub = serviceFactoryHub;
    }

    public ServerInfo GetServerInfo()
    {
        try
        {
            return serverInfoResolver.GetServerInfo();
        }
        catch (Exception exc)
        {
            TelemetryLog.LogException(exc, "Can't get server info");
            // Unlike the other getters, this one signals failure with null, so callers must check
            // for it.
            return null;
        }
    }

    public List<DriveHardware> GetDisks()
    {
        try
        {
            return serviceFactoryHub.GetDriveMonitor().GetDrives();
        }
        catch (Exception exc)
        {
            TelemetryLog.LogException(exc, "Can't get disk drives");
            // A failed query returns an empty list, which looks the same as a machine that reports
            // no drives.
            return new List<DriveHardware>();
        }
    }

    public string GetProcessorName()
    {
        try
        {
            return serviceFactoryHub.GetStorageService().GetProcessorInfo().GetProcessorName();
        }
        catch (Exception exc)
        {
            TelemetryLog.LogException(exc, "Can't get processor name");
            // An empty string stands for a failed query here.
            return string.Empty;
        }
    }

    public List<string> GetVideoCards()
    {
        try
        {
            // ToList copies the returned sequence into a new list.
            return serviceFactoryHub.GetStorageService().GetVideoAdapterInfo().GetVideoCards().ToList();
        }
        catch (Exception exc)
        {
            TelemetryLog.LogException(exc, "Can't get video cards");
            return new List<string>();
        }
    }

    public List<NetworkInterfaceInfo> GetNetworkInterfaces()
    {
        try
        {
            // Each interface's SizeBytes is passed as the speed in bytes per second, and
            // NetworkInterfaceInfo divides it by 1000. Because ToList forces the projection inside
            // the try, exceptions thrown during enumeration or construction are caught too.
            return serviceFactoryHub.GetDeviceCatalog().GetNetworkInterfaces()
                .Select(iface => new NetworkInterfaceInfo(iface.Description, iface.Type, iface.SizeBytes))
                .ToList();
        }
        catch (Exception exc)
        {
            TelemetryLog.LogException(exc, "Can't get network interfaces");
            return new List<NetworkInterfaceInfo>();
        }
    }
}
