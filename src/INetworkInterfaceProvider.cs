/*
 * Disposable source of interface and connection settings, plus a map from each NetworkInterface to
 * its per-interface data.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

public interface INetworkInterfaceProvider : IDisposable
{
    _JQ0LlA0tqzoohLz0V5P32Gzgz4F InterfaceSettings { get; }
    _gp3pXai1bTVsu3zQYd9a7uB9WwH ConnectionSettings { get; }
    Dictionary<NetworkInterface, _PTgrhb3WlVDgvaMrlMzPmwVBeOM> InterfaceMap { get; }

}
