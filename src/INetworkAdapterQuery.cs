/*
 * Reads network adapters, routes and interfaces. It also enables or disables a named firewall rule
 * for an application path, with TCP and UDP port lists and local and remote address lists.
 */
using Gardalor;
using System.Collections.Generic;

public interface INetworkAdapterQuery
{
    List<NetworkAdapterInfo> GetNetworkAdapters();
    IEnumerable<SystemDeviceEntry> GetNetworkRoutes();
    List<NetworkInterfaceEntry> GetNetworkInterfaces();
    void ApplyFirewallRules(string ruleName, string applicationPath, bool enable, string[] tcpPorts, string[] udpPorts, string[] localAddresses, string[] remoteAddresses);
}
