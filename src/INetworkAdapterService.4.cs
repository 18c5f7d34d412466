/*
 * Lists network adapters and configures one by id and name, with a DHCP flag plus separate string
 * arrays for addresses, masks, gateways and DNS servers.
 */
using System.Collections.Generic;
using Gardalor;

public interface INetworkAdapterService
{
    List<NetworkAdapterInfo> GetNetworkAdapters();
    void ConfigureAdapter(string adapterId, string adapterName, bool useDhcp, string[] addresses, string[] subnetMasks, string[] gateways, string[] dnsServers);
}
