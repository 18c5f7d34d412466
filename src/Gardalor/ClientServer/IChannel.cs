/*
 * Declares two serializable data types: a holder for three server load figures, and a request that
 * carries a plugin command, optionally bound to a channel id.
 */
using System;
using System.Runtime.Serialization;
using Gardalor.RealTimeFrameProviding;


namespace Gardalor.ClientServer
{
    [Serializable]
    [GardalorSerializable]
    public class PerformanceServerInfo
    {
        /// <summary>
        /// OptionalField lets data serialized without these fields still deserialize; any missing
        /// field keeps its default of zero.
        /// </summary>
        [OptionalField]
        private int _macroscopRam;
        [OptionalField]
        private double _macroscopCpu;
        [OptionalField]
        private int _threadsCount;

        public int MacroscopRam
        {
            get { return _macroscopRam; }
            set { _macroscopRam = value; }
        }

        public double MacroscopCpu
        {
            get { return _macroscopCpu; }
            set { _macroscopCpu = value; }
        }

        public int ThreadsCount
        {
            get { return _threadsCount; }
            set { _threadsCount = value; }
        }
    }

    /// <summary>
    /// Выполнить команду для плагина
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ExecutePluginCommandRequest : SingleObjectRequest
    {
        private readonly PluginCommand _command;
        public PluginCommand Command
        {
            get { return _command; }            
        }

        /// <summary>
        /// Sends the command with Guid.Empty as the target id and leaves the command's own
        /// ChannelId unchanged.
        /// </summary>
        public ExecutePluginCommandRequest(ServerUrls serverUrls, PluginCommand channelCommand, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
            _command = channelCommand;
        }

        public ExecutePluginCommandRequest(ServerUrls serverUrls, Guid channelId, PluginCommand channelCommand, AuthInfo authInfo)
            : base(serverUrls, channelId, authInfo)
        {
            _command = channelCommand;
            // This changes the passed command: an empty ChannelId is filled with the request's
            // channel id, so the caller's object changes too. A non-empty one is kept even if it
            // differs from channelId.
            if (channelCommand.ChannelId == Guid.Empty)
            {
                channelCommand.ChannelId = channelId;
            }
        }
    }
}
