/*
 * Request messages that carry only server addresses and credentials, each passing Guid.Empty as
 * the base request's id. ServerAttachmentStatusRequest also carries the server id to query.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
  [Serializable]
	[GardalorSerializable]
	public class GetFullZippedConfigRequest : SingleObjectRequest
	{
		public GetFullZippedConfigRequest(ServerUrls serverUrls, AuthInfo authInfo)
      : base(serverUrls, Guid.Empty, authInfo)
		{
		}
	}

  [Serializable]
  [GardalorSerializable]
  public class GetStorageCommonConfigInfoRequest : SingleObjectRequest
  {
    public GetStorageCommonConfigInfoRequest(ServerUrls serverUrls, AuthInfo authInfo)
      : base(serverUrls, Guid.Empty, authInfo)
    {
    }
  }

	[Serializable]
	[GardalorSerializable]
	public class ServerAttachmentStatusRequest : SingleObjectRequest
	{
		/// <summary>
		/// Marked optional so that data serialized without this field still deserializes, leaving
		/// it Guid.Empty.
		/// </summary>
		[OptionalField]
		public Guid ServerId;

		public ServerAttachmentStatusRequest(ServerUrls serverUrls, AuthInfo authInfo, Guid serverId)
      : base(serverUrls, Guid.Empty, authInfo)
		{
			ServerId = serverId;
		}
	}
}
