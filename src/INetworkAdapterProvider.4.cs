/*
 * Lists network adapters and applies settings to one of them: DHCP, or arrays of addresses, masks,
 * gateways and DNS servers.
 */
using System.Collections.Generic;
using Gardalor;

public interface INetworkAdapterProvider
{
    List<NetworkAdapterInfo> GetNetworkAdapters();
    void ConfigureNetwork(string adapterName, string adapterId, bool useDhcp, string[] ipAddresses, string[] subnetMasks, string[] gateways, string[] dnsServers);
}
