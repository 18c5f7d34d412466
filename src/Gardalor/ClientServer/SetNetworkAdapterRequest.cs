/*
 * Sends new settings for a network adapter as a command, with no channel id. The adapter info is
 * optional for serialization and stays writable.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
	[GardalorSerializable]
	[Serializable]
	public class SetNetworkAdapterRequest : CommandRequest
	{
		[OptionalField]
		private NetworkAdapterInfo adapterInfo;
		public NetworkAdapterInfo AdapterInfo
		{
			get { return adapterInfo; }
			set { adapterInfo = value; }
		}

		public SetNetworkAdapterRequest(ServerUrls serverUrls, AuthInfo authInfo, NetworkAdapterInfo adapterInfo)
			: base(serverUrls, Guid.Empty, authInfo)
		{
			this.adapterInfo = adapterInfo;
		}
	}
}
