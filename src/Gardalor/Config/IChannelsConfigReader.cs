/*
 * Read-only view of channel configuration: existence checks and ChannelFullConfig lookups by
 * channel Guid, enumeration of all configs, the SecObjects, SecChannels and RootSecObject, and
 * proxy ConnectionParameters per channel. It also exposes an IServerForChannelResolver, so callers
 * can go from a channel to its servers through the same reader.
 */
using Gardalor.Config.ConfigProviding;
using Gardalor.RealTimeFrameProviding;
using System;
using System.Collections.Generic;

namespace Gardalor.Config
{
    public interface IChannelsConfigReader : IService
    {
        bool                 ConfigExists                      { get; }
        bool                 IsChannelExist(Guid channelId);
        bool                 OnlySecureConnectionsAllowedForInternalClients { get; }

        ChannelFullConfig    FindChannelConfig(Guid channelId);
        IEnumerable<ChannelFullConfig> GetAllConfigs();

        IEnumerable<SecObject>     SecObjects     { get; }
        IEnumerable<SecChannel>    SecChannels    { get; }
        SecObject                  RootSecObject  { get; }
        IServerForChannelResolver  ServerForChannelResolver { get; }
        ConnectionParameters       ExtractProxyConnectionParameters(Guid channelId);
    }
}
