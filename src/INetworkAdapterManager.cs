using System.Collections.Generic;
using Gardalor;

/// <summary> Сетевой адаптер. </summary>
public interface INetworkAdapterManager
{
    /// <summary>
    /// Returns a new list on each call as the signature allows; callers should not assume adapters
    /// keep their order between calls.
    /// </summary>
    List<NetworkAdapterInfo> GetNetworkAdapters();

    /// <summary> Установить статический айпи адрес. </summary>
    void ApplyProxySettings(
        string ipAddress,
        string subnetMask,
        bool setRouteMetricForSuppressDefaultRoute,
        string[] gateways,
        string[] preferredDNSServerAddresses,
        string[] alternateDNSServerAddresses,
        string[] newDnsSuffixes);
}
