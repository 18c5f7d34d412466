/*
 * Keeps channel descriptions by id in a plain dictionary with no locking.
 */
namespace ActiveDirectoryAuthentication
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;

    using Gardalor;
    using Gardalor.RealTimeFrameProviding;
    using Gardalor.Util;

    using GisLogging;

    public class ChannelRegistry : IChannelRegistry, IAuthStateListener
    {
        private readonly Dictionary<Guid, ChannelInfo> _channels = new Dictionary<Guid, ChannelInfo>();

        public void Register(Guid channelId, ChannelInfo channel)
        {
            // Dictionary.Add throws ArgumentException if the id is already registered.
            _channels.Add(channelId, channel);
        }

        public Dictionary<Guid, ChannelInfo> GetAll()
        {
            // Returns the live dictionary, not a copy, so callers see later registrations and can
            // change the registry directly.
            return _channels;
        }

        public bool TryGet(Guid channelId, out ChannelInfo channel)
        {
            return _channels.TryGetValue(channelId, out channel);
        }
    }
}
