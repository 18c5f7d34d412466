/*
 * Wraps a set of cloud channel actions as a command. The base takes its channel id and credentials
 * from that same object, so it must not be null. Replacing the object later through the setter
 * does not change what the base already received.
 */
using System;

namespace Gardalor.ClientServer
{
	[GardalorSerializable]
	[Serializable]
	public class CloudActionsRequest : CommandRequest
	{
		private CloudChannelsActions channelIdChannelsActions;
		public CloudChannelsActions ChannelIdChannelsActions
		{
			get { return channelIdChannelsActions; }
			set { channelIdChannelsActions = value; }
		}

		public CloudActionsRequest(ServerUrls serverUrls, CloudChannelsActions channelsActions)
			: base(serverUrls, channelsActions.ChannelId, AuthInfo.CreateFromStrings(channelsActions.Login, channelsActions.Password))
		{
			channelIdChannelsActions = channelsActions;
		}
	}
}
