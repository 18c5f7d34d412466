public interface INetworkInfoProvider {
    System.Collections.Generic.List<Gardalor.NetworkAdapterInfo> GetNetworkAdapters();
    System.Collections.Generic.IEnumerable<DiscoveredDevice> GetDiscoveredDevices();
    /// <summary>
    /// The four arrays are separate address and port lists. Each one is passed on its own, so any
    /// of them can be empty without affecting the others.
    /// </summary>
    void ApplyNetworkRules(System.String name, System.String address, System.Boolean enabled, System.String[] allowedAddresses, System.String[] deniedAddresses, System.String[] allowedPorts, System.String[] deniedPorts);
}
