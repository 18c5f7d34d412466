/// <summary>
/// Provides an INetworkAdapterMonitor instance.
/// </summary>
public interface IResultProvider
{
    INetworkAdapterMonitor GetNetworkAdapterMonitor();
}
