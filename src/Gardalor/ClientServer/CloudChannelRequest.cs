/*
 * Carries channels together with their credentials as a cloud command, and builds the base auth
 * info from that object's login and password. The channel id given to the base is always
 * Guid.Empty. AddChannelRequest and DeleteChannelRequest add no fields, so only the concrete type
 * says which operation is meant.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
	[GardalorSerializable]
	[Serializable]
	public class CloudChannelRequest : CommandRequest
	{
		/// <summary>
		/// Protected so that the subclasses can assign it. A null argument fails earlier, in the
		/// base call that reads Login and Password.
		/// </summary>
		[OptionalField]
		protected ChannelsAndCredentials _cloudChannelsAndCredentials;
		public ChannelsAndCredentials CloudChannelsAndCredentials
		{
			get { return _cloudChannelsAndCredentials; }
			set { _cloudChannelsAndCredentials = value; }
		}

		public CloudChannelRequest(ServerUrls serverUrls, ChannelsAndCredentials cloudChannelsAndCredentials)
			: base(serverUrls, Guid.Empty, AuthInfo.CreateFromStrings(cloudChannelsAndCredentials.Login, cloudChannelsAndCredentials.Password))
		{
			_cloudChannelsAndCredentials = cloudChannelsAndCredentials;
		}
	}

	[GardalorSerializable]
	[Serializable]
	public class AddChannelRequest : CloudChannelRequest
	{
		public AddChannelRequest(ServerUrls serverUrls, ChannelsAndCredentials cloudChannelsAndCredentials)
			: base(serverUrls, cloudChannelsAndCredentials)
		{
			_cloudChannelsAndCredentials = cloudChannelsAndCredentials;
		}
	}

	[GardalorSerializable]
	[Serializable]
	public class DeleteChannelRequest : CloudChannelRequest
	{
		public DeleteChannelRequest(ServerUrls serverUrls, ChannelsAndCredentials cloudChannelsAndCredentials)
			: base(serverUrls, cloudChannelsAndCredentials)
		{
			_cloudChannelsAndCredentials = cloudChannelsAndCredentials;
		}
	}
}
