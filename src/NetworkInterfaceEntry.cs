/// <summary>
/// One network interface of the machine, as INetworkAdapterQuery.GetNetworkInterfaces lists it:
/// its description, its type and its speed in bytes per second.
/// </summary>
public class NetworkInterfaceEntry
{
	public string Description { get; set; }
	public string Type { get; set; }
	public long SizeBytes { get; set; }
}
