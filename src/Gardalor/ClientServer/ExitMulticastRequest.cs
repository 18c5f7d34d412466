/*
 * Tells the server that a client, identified by ClientId, leaves a multicast stream of one type on
 * a channel. All values are fixed in the constructor and read-only.
 */
using System;

namespace Gardalor.ClientServer
{
	[GardalorSerializable]
	[Serializable]
	public class ExitMulticastRequest : CommandRequest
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

		public ExitMulticastRequest(ServerUrls serverUrls, Guid channelId, AuthInfo authInfo, StreamTypes streamType, Guid clientId)
			: base(serverUrls, channelId, authInfo)
		{
			_streamType = streamType;
			_clientId = clientId;
		}
	}
}
