/*
 * Lists network adapters and validates one, reporting the result as a returned Exception.
 */
using Gardalor;
using System;
using System.Collections.Generic;

public interface INetworkAdapterReader
{
	List<NetworkAdapterInfo> ListAdapters();
	Exception ValidateAdapter(NetworkAdapterInfo adapter);
}
