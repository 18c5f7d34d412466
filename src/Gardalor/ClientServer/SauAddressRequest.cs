/*
 * Requests an address, optionally for a network id. The first constructor leaves NetworkId at 0,
 * and the private setter means only the constructors can change it.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
	[GardalorSerializable]
	[Serializable]
	public class SAUAddressRequest : SingleObjectRequest
	{
		[OptionalField]
		private int _networkId = 0;

		public int NetworkId
		{
			get { return _networkId; }
			private set { _networkId = value; }
		}

		public SAUAddressRequest(ServerUrls serverUrls, AuthInfo authInfo)
			: base(serverUrls, Guid.Empty, authInfo)
		{
		}

		public SAUAddressRequest(ServerUrls serverUrls, AuthInfo authInfo, int networkId)
			: base(serverUrls, Guid.Empty, authInfo)
		{
			NetworkId = networkId;
		}
	}
}
