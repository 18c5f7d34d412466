/*
 * Lists network adapters and their configs, and applies DHCP or fixed address, mask, gateway and
 * DNS arrays to one adapter.
 */
using Gardalor;
using System.Collections.Generic;

public interface INetworkAdapterProvider
{
	List<NetworkAdapterInfo> GetNetworkAdapters();
	IEnumerable<AdapterConfig> GetAdapterConfigs();
	void ApplyNetworkConfiguration(string adapterId, string adapterName, bool useDhcp, string[] ipAddresses, string[] subnetMasks, string[] gateways, string[] dnsServers);
}
