/*
 * Serializable command request that carries a server id and the IP to save for it, and passes
 * Guid.Empty to the base constructor. Both fields are OptionalField, so serialized data without
 * them still deserializes.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
	[Serializable, GardalorSerializable]
	public class SaveServerIpRequest : CommandRequest
	{
		[OptionalField]
		public Guid ChangedServerId;

		[OptionalField]
		public string ChangedServerIp;

		public SaveServerIpRequest(ServerUrls serverUrls, Guid changedServerId, string changedServerIp, AuthInfo authInfo)
			: base(serverUrls, Guid.Empty, authInfo)
		{
			ChangedServerIp = changedServerIp;
			ChangedServerId = changedServerId;
		}
	}
}
