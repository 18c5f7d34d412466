/*
 * Asks for the server's network adapters; it carries only the URLs and credentials, with no
 * channel.
 */
using System;

namespace Gardalor.ClientServer
{
	[GardalorSerializable]
	[Serializable]
	public class GetNetworkAdaptersRequest : MultipleObjectsRequest
	{
		public GetNetworkAdaptersRequest(ServerUrls serverUrls, AuthInfo authInfo)
			: base(serverUrls, Guid.Empty, authInfo)
		{
		}
	}
}
