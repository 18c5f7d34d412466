/*
 * Answers channel, object and server lookups from the CommonConfig supplied by an
 * ICommonConfigReader, fetching it from the reader on every call rather than caching it. Channel
 * and object members go through the Config property and throw CommonConfigNotFoundException when
 * no config exists. The server lookups go through TryGetConfig and return null instead.
 * FindChannelConfig and GetAllConfigs pair each SecChannel with its bindings, or with null.
 * ExtractProxyConnectionParameters adds reserving-server data to proxy connections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config.ConfigProviding;
using Gardalor.Network;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Config
{
    public class ChannelsConfigReader : IService, IChannelsConfigReader, IServerForChannelResolver
    {
        private readonly ICommonConfigReader _commonConfigReader;
        public ChannelsConfigReader(ICommonConfigReader commonConfigReader)
        {
            _commonConfigReader = commonConfigReader;
        }

        public bool ConfigExists
        {
            get { return _commonConfigReader.ConfigExists; }
        }

        /// <summary>
        /// Throws through Config when no configuration exists, rather than returning false.
        /// </summary>
        public bool IsChannelExist(Guid channelId)
        {
            return Config.ChannelsConfig.GetChannel(channelId) != null;
        }

        public bool OnlySecureConnectionsAllowedForInternalClients
        {
            get { return Config.OnlySecureConnectionsAllowedForInternalClients; }
        }

        /// <summary>
        /// Returns null for an unknown channel. A known channel without an entry in
        /// ChannelsBindings still gets a ChannelFullConfig; the gap surfaces as an exception only
        /// when its Bindings property is read.
        /// </summary>
        public ChannelFullConfig FindChannelConfig(Guid channelId)
        {
            var chDef = Config.ChannelsConfig.GetChannel(channelId);
            if (chDef == null)
            {
                return null;
            }

            var channelBindings = Config.ChannelsBindings.ContainsKey(channelId)
                ? Config.ChannelsBindings[channelId]
                : null;

            return new ChannelFullConfig(chDef, channelBindings);
        }

        public IEnumerable<ChannelFullConfig> GetAllConfigs()
        {
            // Like FindChannelConfig, a channel that has no bindings gets null bindings. The query
            // is lazy, so bindings are looked up during enumeration.
            return Config.ChannelsConfig.SecChannels.Select(
                channel => new ChannelFullConfig(channel, Config.ChannelsBindings.ContainsKey(channel.Id)
                    ? Config.ChannelsBindings[channel.Id]
                    : null));
        }

        public IEnumerable<SecChannel> SecChannels
        {
            get { return Config.ChannelsConfig.SecChannels; }
        }

        public IEnumerable<SecObject> SecObjects
        {
            get { return Config.ChannelsConfig.SecObjects; }
        }

        public SecObject RootSecObject
        {
            get { return Config.ChannelsConfig.RootSecObject; }
        }

        /// <summary>
        /// The class implements IServerForChannelResolver itself, so it hands out this instance.
        /// </summary>
        public IServerForChannelResolver ServerForChannelResolver => this;

        /// <summary>
        /// Only proxy parameters are enriched, and only when the channel has a reserving server.
        /// The reserving server's URLs for the current network protocol and the channel server's
        /// UseFastReservation are written into the same object that is returned. Other parameter
        /// types come back as extracted.
        /// </summary>
        public ConnectionParameters ExtractProxyConnectionParameters(Guid channelId)
        {
            var channelConfig = FindChannelConfig(channelId).ChDef;
            var connectionParameters = channelConfig.ExtractConnectionParameters();
            var proxyConnectionParameters = connectionParameters as ProxyConnectionParameters;
            if (proxyConnectionParameters != null)
            {
                var reservingServer = FindReservingServerByChannel(channelConfig.Id);
                if (reservingServer != null)
                {
                    var networkProtocol = UserCredentialsController.GetNetworkProtocol();
                    var serverUrls = reservingServer.GetServerUrls(networkProtocol);
                    proxyConnectionParameters.ReservingServerUrls = serverUrls;
                    var server = FindServerByChannel(channelConfig.Id);
                    proxyConnectionParameters.UseFastReserving = server.UseFastReservation;
                }
            }

            return connectionParameters;
        }

        public SecServer FindServerByChannel(Guid channelId)
        {
            CommonConfig commonConfig = TryGetConfig();

            return commonConfig?.GetServerByChannel(channelId);
        }

        public SecServer FindReservingServerByChannel(Guid channelId)
        {
            CommonConfig commonConfig = TryGetConfig();

            return commonConfig?.GetReservingServerByChannel(channelId);
        }

        public SecServer FindReplicationServerByChannel(Guid channelId)
        {
            CommonConfig commonConfig = TryGetConfig();

            return commonConfig?.GetReplicationServerByChannel(channelId);
        }

        public SecServer FindServer(Guid serverId)
        {
            CommonConfig commonConfig = TryGetConfig();

            return commonConfig?.GetServer(serverId);
        }

        /// <summary>
        /// Null-returning counterpart of Config. A null reader or a reader reporting no config both
        /// give null, which the Find* methods pass on through their null-conditional calls.
        /// </summary>
        private CommonConfig TryGetConfig()
        {
            if (_commonConfigReader == null)
            {
                return null;
            }

            if (!_commonConfigReader.ConfigExists)
            {
                return null;
            }

            return _commonConfigReader.GetCommonConfig();
        }

        /// <summary>
        /// Each read asks the reader again. Unlike TryGetConfig, it throws
        /// CommonConfigNotFoundException when no config exists.
        /// </summary>
        private CommonConfig Config
        {
            get
            {
                if (!_commonConfigReader.ConfigExists)
                {
                    throw new CommonConfigNotFoundException();
                }
                return _commonConfigReader.GetCommonConfig();
            }
        }
    }
}
