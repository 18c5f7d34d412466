/// <summary>
/// One entry of the system's network route table, as INetworkAdapterQuery.GetNetworkRoutes lists it.
/// </summary>
public class SystemDeviceEntry
{
	public string Destination { get; set; }
	public string Mask { get; set; }
	public string Gateway { get; set; }
	public int InterfaceIndex { get; set; }
}
