/*
 * Lists network adapters and validates one, returning the validation result as an Exception
 * object.
 */
using System.Collections.Generic;
using NetworkAdapterInfo = Gardalor.NetworkAdapterInfo;

public interface INetworkAdapterProvider
{
    List<NetworkAdapterInfo> GetNetworkAdapters();
    System.Exception ValidateAdapter(NetworkAdapterInfo adapter);
}
