/*
 * Carries a PluginCommand to a plugin as a serializable request and exposes it read-only after
 * construction. The first constructor passes Guid.Empty as the channel to the base request. The
 * second passes the given channel and also writes that channel into the command when the command's
 * own ChannelId is empty.
 */
using System;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Request for propagating command to plugin
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Obsolete("Leaving for compatibility.Use ExecutePlugIncommandRequest.November 2017.")]
    public class PluginCommandRequest : CommandRequest
    {
        private PluginCommand _command;

        /// <summary>
        /// Command
        /// </summary>
        public PluginCommand Command
        {
            get
            {
                return _command;
            }
        }

        public PluginCommandRequest(ServerUrls serverUrls, PluginCommand channelCommand, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
            _command = channelCommand;
        }

        /// <summary>
        /// Initializes the request object.
        /// </summary>
        public PluginCommandRequest(ServerUrls serverUrls, Guid channelId, PluginCommand channelCommand, AuthInfo authInfo)
            : base(serverUrls, channelId, authInfo)
        {
            _command = channelCommand;
            // A command that already names a channel keeps it. Only an empty ChannelId is filled
            // from the request's channel, so both name the same channel when the caller gave none.
            if (channelCommand.ChannelId == Guid.Empty)
            {
                channelCommand.ChannelId = channelId;
            }
        }
    }
}
