/*
 * Contract that lists network adapters and applies settings to one adapter: a DHCP flag plus
 * string arrays of addresses, masks, gateways and DNS servers.
 */
using System.Collections.Generic;
using Gardalor;

public interface INetworkAdapterService
{
	List<NetworkAdapterInfo> GetAdapters();
	void ApplyAdapterSettings(string adapterId, string adapterName, bool useDhcp, string[] addresses, string[] subnetMasks, string[] gateways, string[] dnsServers);
}
