/// <summary>
/// Load of one network interface, as INetworkInterfaceMonitor.InterfaceStatuses keeps it.
/// </summary>
public class InterfaceStatus
{
	public long BytesSentPerSecond { get; set; }
	public long BytesReceivedPerSecond { get; set; }
}
