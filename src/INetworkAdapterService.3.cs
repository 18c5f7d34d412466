/*
 * Lists network adapters and configures a named firewall rule for an application, toggled by
 * enable, with TCP and UDP port and address filters.
 */
using System.Collections.Generic;
using Gardalor;

public interface INetworkAdapterService
{
    List<NetworkAdapterInfo> GetNetworkAdapters();
    void ConfigureFirewall(string ruleName, string applicationPath, bool enable, string[] tcpPorts, string[] udpPorts, string[] localAddresses, string[] remoteAddresses);
}
