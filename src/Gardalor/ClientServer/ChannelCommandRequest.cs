/*
 * Builds a request that carries a channel command; the channel id given to the request is copied
 * into the command if the command has no id of its own.
 */
using System;
using System.DirectoryServices;

using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

using Gardalor;

using Newtonsoft.Json;

namespace Gardalor.ClientServer
{
	/// <summary>
	/// Объект запроса на выполнение команды
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public class ChannelCommandRequest : CommandRequest
	{
		private ChannelCommand channelCommand;
		public ChannelCommand ChannelCommand
		{
			get { return channelCommand; }
		}
		/// <summary>
		/// The base request gets Guid.Empty as its channel id, and the command is kept exactly as
		/// passed.
		/// </summary>
		public ChannelCommandRequest(ServerUrls serverUrls, ChannelCommand channelCommand, AuthInfo authInfo) :
			base(serverUrls, Guid.Empty, authInfo)
		{
			this.channelCommand = channelCommand;
		}
		public ChannelCommandRequest(ServerUrls serverUrls, Guid channelId, ChannelCommand channelCommand, AuthInfo authInfo)
            : base(serverUrls, channelId, authInfo)
		{
			this.channelCommand = channelCommand;
			// A command that already names a channel keeps that id; only an empty id is replaced.
			if (channelCommand.ChannelId == Guid.Empty)
			{
				channelCommand.ChannelId = channelId;
			}
		}

	}
}
