/*
 * Gathers server and hardware details for telemetry from a server info provider and several
 * services reached through an app service hub. Each getter wraps its whole call chain in try/catch
 * and logs any exception through TelemetryLogger. It then returns a fallback, so one failing
 * source does not stop the others. The fallbacks are null for server info, an empty string for the
 * processor name and empty lists for the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Telemetry.Models;

class HardwareInfoCollector
{
    private readonly IServerInfoProvider serverInfo;
    private readonly IAppServiceHub machineInfo;

    public HardwareInfoCollector(IServerInfoProvider serverInfo, IAppServiceHub machineInfo)
    {
        this.serverInfo = serverInfo;
        this.machineInfo = machineInfo;
    }

    /// <summary>
    /// Returns null on failure, so callers must handle a missing server info.
    /// </summary>
    public ServerInfo GetServerInfo()
    {
        try
        {
            return serverInfo.GetServerInfo();
        }
        catch (Exception ex)
        {
            TelemetryLogger.LogException(ex, "Can't get server info");
            return null;
        }

    }
    public List<DriveHardware> GetDiskDrives()
    {
        try
        {
            return machineInfo.GetAlarmCenter().GetDiskDrives();
        }
        catch (Exception ex)
        {
            TelemetryLogger.LogException(ex, "Can't get disk drives");
            return new List<DriveHardware>();
        }
    }
    public string GetProcessorName()
    {
        try
        {
            return machineInfo.GetNetworkProvider().GetProcessorInfo().GetProcessorName();
        }
        catch (Exception ex)
        {
            TelemetryLogger.LogException(ex, "Can't get processor name");
            return string.Empty;
        }
    }
    public List<string> GetVideoCards()
    {
        try
        {
            // ToList runs the enumeration inside the try, so an error raised while enumerating is
            // caught here as well.
            return machineInfo.GetNetworkProvider().GetGpuInfo().GetVideoCards().ToList();
        }
        catch (Exception ex)
        {
            TelemetryLogger.LogException(ex, "Can't get video cards");
            return new List<string>();
        }
    }
    public List<NetworkInterfaceInfo> GetNetworkInterfaces()
    {
        try
        {
            // Copies each interface's Description, Type and Size into a NetworkInterfaceInfo.
            // ToList makes any enumeration error fall into the catch.
            return machineInfo.GetArchiveBrowser().GetNetworkInterfaces().Select(iface => new NetworkInterfaceInfo(iface.Description, iface.Type, iface.Size)).ToList();
        }
        catch (Exception ex)
        {
            TelemetryLogger.LogException(ex, "Can't get network interfaces");
            return new List<NetworkInterfaceInfo>();
        }
    }
}
