using System.Collections.Generic;
using Gardalor;

public interface INetworkConfigurator
{
    List<NetworkAdapterInfo> GetNetworkAdapters();

    /// <summary>
    /// The address, mask, gateway and DNS arrays are passed side by side for a single adapter.
    /// </summary>
    void ConfigureAdapters(string adapterId, string adapterName, bool useDhcp, string[] ipAddresses, string[] subnetMasks, string[] gateways, string[] dnsServers);
}
