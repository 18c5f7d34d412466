/*
 * Read-only lookups over the configured SecServer set. A server comes back by Guid, by IP and
 * port, as the main server, by channel Guid, or as the one after a given server. Names and
 * ServerUrls are read by server Guid.
 */
using Gardalor.ClientServer;
using Gardalor.Core;
using Gardalor.Log;
using System;
using System.Collections.Generic;

namespace Gardalor.Config
{
    public interface IMultiServerConfigReader : IService
    {
        bool                 ConfigExists   { get; }
        int                  ServersCount   { get; }
        IEnumerable<SecServer>  Servers     { get; }

        bool        IsServerExist(Guid serverId);
        SecServer      FindServer(Guid serverId);
        SecServer      FindServer(string serverIp, int serverPort);
        SecServer      FindMainServer();
        string      GetServerName(Guid serverId);
        ServerUrls  GetServerUrls(Guid serverId);
        SecServer      GetServerNextFrom(SecServer server);
        SecServer      FindServerByChannel(Guid channelId);
    }
}
