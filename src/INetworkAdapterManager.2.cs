/*
 * Lists network adapters and applies an address configuration: one address and gateway, a DHCP
 * flag, and arrays of server addresses, subnet masks, IP addresses and gateways.
 */
using System.Collections.Generic;
using Gardalor;

public interface INetworkAdapterManager
{
    List<NetworkAdapterInfo> GetAdapters();

    void ConfigureAdapter(
        string ipAddress,
        string defaultGateway,
        bool dhcpIsEnabled, 
        string[] serverAddresses,
        string[] subnetMasks,
        string[] ipAddresses,
        string[] defaultGateways);
}
