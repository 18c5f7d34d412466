using System;
using System.Collections.Generic;
using Gardalor;

/// <summary>
/// Defines a provider that lists network adapters and reports an error for each one.
/// </summary>
public interface INetworkAdapterProvider
{
    List<NetworkAdapterInfo> GetNetworkAdapters();

    Exception GetAdapterError(NetworkAdapterInfo adapter);
}
