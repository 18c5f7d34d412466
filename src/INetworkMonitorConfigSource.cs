/// <summary>
/// Supplies network monitor configuration as an INetworkMonitor.
/// </summary>
public interface INetworkMonitorConfigSource
{
    INetworkMonitor GetConfig();
}
