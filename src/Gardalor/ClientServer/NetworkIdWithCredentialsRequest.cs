/*
 * Pairs a network id with the credentials held in the base request. The id is fixed in the
 * constructor, and the channel id is always Guid.Empty.
 */
using System;

namespace Gardalor.ClientServer
{
	[GardalorSerializable]
	[Serializable]
	public class NetworkIdWithCredentialsRequest : CommandRequest
	{
		private readonly int _networkId;
		public int NetworkId
		{
			get { return _networkId; }
		}

		public NetworkIdWithCredentialsRequest(ServerUrls serverUrls, AuthInfo authInfo, int networkId)
			: base(serverUrls, Guid.Empty, authInfo)
		{
			_networkId = networkId;
		}
	}
}
