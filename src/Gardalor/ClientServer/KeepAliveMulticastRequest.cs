/*
 * Keeps alive a client's multicast stream of one type on a channel, with the client given by
 * ClientId. It has the same fields as ExitMulticastRequest and differs only by type.
 */
using System;

namespace Gardalor.ClientServer
{
	[GardalorSerializable]
	[Serializable]
	public class KeepAliveMulticastRequest : CommandRequest
	{
		private readonly StreamTypes _streamType;
		private readonly Guid _clientId;

		public StreamTypes StreamType
		{
			get { return _streamType; }
		}

		public Guid ClientId
		{
			get { return _clientId; }
		}

		public KeepAliveMulticastRequest(ServerUrls serverUrls, Guid channelId, AuthInfo authInfo, StreamTypes streamType, Guid clientId)
			: base(serverUrls, channelId, authInfo)
		{
			_streamType = streamType;
			_clientId = clientId;
		}
	}
}
