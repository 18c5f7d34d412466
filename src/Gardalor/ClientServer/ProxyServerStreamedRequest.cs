/*
 * Wraps another server request so that it travels inside this one. The wrapper gives its own
 * channel id and credentials to the base, and the inner request is set only in the constructor.
 */
using System;

namespace Gardalor.ClientServer
{
	[GardalorSerializable]
	[Serializable]
	public class ProxyServerStreamedRequest : MultipleObjectsRequest
	{
		private ServerRequest subRequest;
		public ServerRequest SubRequest
		{
			get { return subRequest; }
		}

		public ProxyServerStreamedRequest(ServerUrls serverUrls, Guid channelId, AuthInfo authInfo,
			ServerRequest subRequest) :

			base(serverUrls, channelId, authInfo)
		{
			this.subRequest = subRequest;
		}

	}
}
