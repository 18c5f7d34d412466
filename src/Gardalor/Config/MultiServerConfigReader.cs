/*
 * Answers server questions against the current common config: how many servers there are, which
 * ones, lookups by id, by address and port or by channel, the main server and the server after a
 * given one. The config is fetched from the injected reader on every call rather than copied.
 * GetServerName and GetServerUrls turn a missing server into ServerInConfigNotFoundException,
 * while the Find methods pass on whatever CommonConfig returns.
 */
using System;
using System.Collections.Generic;
using Gardalor.ClientServer;

namespace Gardalor.Config
{
    public class MultiServerConfigReader : IService, IMultiServerConfigReader
    {
        private readonly ICommonConfigReader _commonConfigReader;

        #region ServerConfigReader members

        public bool ConfigExists
        {
            get
            {
                return _commonConfigReader.ConfigExists;
            }
        }

        public int ServersCount
        {
            get
            {
                return CurrentCmnCfg.ServersCount;
            }
        }

        public IEnumerable<SecServer> Servers
        {
            get
            {
                return CurrentCmnCfg.Servers;
            }
        }

        #endregion ServerConfigReader members

        private CommonConfig CurrentCmnCfg
        {
            get
            {
                return _commonConfigReader.GetCommonConfig();
            }
        }

        /// <summary>
        /// A null reader is rejected up front, so every later call can use it without checks.
        /// </summary>
        public MultiServerConfigReader(ICommonConfigReader commonConfigReader)
        {
            if (commonConfigReader == null)
            {
                throw new ArgumentNullException("commonConfigReader");
            }
            _commonConfigReader = commonConfigReader;
        }

        public bool IsServerExist(Guid serverId)
        {
            return CurrentCmnCfg.HasServer(serverId);
        }

        public SecServer FindServer(Guid serverId)
        {
            return CurrentCmnCfg.GetServer(serverId);
        }

        public SecServer FindServer(string serverIp, int serverPort)
        {
            return CurrentCmnCfg.GetServer(serverIp, serverPort);
        }

        public SecServer FindMainServer()
        {
            return CurrentCmnCfg.GetMainServer();
        }

        /// <summary>
        /// Null and empty are both treated as a missing server, so a server whose stored name is
        /// empty also throws ServerInConfigNotFoundException here.
        /// </summary>
        public string GetServerName(Guid serverId)
        {
            var result = CurrentCmnCfg.GetServerName(serverId);
            if (string.IsNullOrEmpty(result))
            {
                throw new ServerInConfigNotFoundException(serverId);
            }

            return result;
        }

        /// <summary>
        /// The server is looked up first and a missing one throws; only then is
        /// UserCredentialsController asked for the network protocol, which the server uses to build
        /// its URLs.
        /// </summary>
        public ServerUrls GetServerUrls(Guid serverId)
        {
            var serverInCfg = CurrentCmnCfg.GetServer(serverId);
            if (serverInCfg == null)
            {
                throw new ServerInConfigNotFoundException(serverId);
            }

            var networkProtocol = UserCredentialsController.GetNetworkProtocol();
            return serverInCfg.GetServerUrls(networkProtocol);
        }

        public SecServer GetServerNextFrom(SecServer server)
        {
            return CurrentCmnCfg.ServerNextFrom(server);
        }

        public SecServer FindServerByChannel(Guid channelId)
        {
            return CurrentCmnCfg.GetServerByChannel(channelId);
        }
    }
}
