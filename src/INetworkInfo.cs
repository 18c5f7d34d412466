using System.Collections.Generic;
using Gardalor;

public interface INetworkInfo
{
    List<NetworkAdapterInfo> GetNetworkAdapters();
    /// <summary>
    /// IP addresses, subnet masks, gateways and DNS servers are passed as parallel string arrays
    /// together with a DHCP flag.
    /// </summary>
    void Configure(string adapterId, string adapterName, bool isDhcp, string[] ipAddresses, string[] subnetMasks, string[] gateways, string[] dnsServers);
}
