/*
 * Fetches ArchiveServerInfo for one configured server at a time. The common configuration is read
 * through the getter on every call, so configuration changes are picked up. Sources lists the ids
 * of all configured servers. ReceiveData finds the server with a given id, builds a main-channel
 * archive request with the current or super-user auth, and reads one object over a connection.
 * Every failure yields null instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Gardalor.Config;
using Gardalor.DynamicDataCollecting;
using Gardalor.Network;

/// <summary>
/// Receives archive information from a single server
/// </summary>
public class ServerInfoReceiver : IDynamicDataReceiver<ArchiveServerInfo>
{
    private readonly Func<CommonConfig> _commonConfigGetter;
    private readonly Guid _observerId;

    public ServerInfoReceiver(Guid observerId, Func<CommonConfig> commonConfigGetter)
    {
        if (commonConfigGetter == null)
            throw new ArgumentNullException(nameof(commonConfigGetter));

        _observerId = observerId;
        _commonConfigGetter = commonConfigGetter;
    }

    /// <summary>
    /// Ids of the servers from the general configuration
    /// </summary>
    public List<Guid> Sources
    {
        get
        {
            var commonConfig = _commonConfigGetter();
            var sourceIds = new List<Guid>();
            // A null configuration gives an empty list, not null.
            if (commonConfig == null)
                return sourceIds;

            sourceIds.AddRange(commonConfig.Servers.Select(secServer => secServer.Id));
            return sourceIds;
        }
    }

    public ArchiveServerInfo ReceiveData(Guid sourceId)
    {
        try
        {
            var commonConfig = _commonConfigGetter();
            if (commonConfig == null)
                return null;

            // If no current auth info is set, the super user's credentials are used.
            var authInfo = AuthInfo.GetCurrent() ?? UserCredentialsController.SuperUser.GetAuthInfo();
            // First throws when the id is not configured; the general catch logs that and returns
            // null.
            var serverToConnect = commonConfig.Servers.First(secServer => secServer.Id == sourceId);
            var request = new ArchiveServerInfoRequest(
                GetOptimizedServerUrls(serverToConnect, _observerId), ArchiveChannelType.Main, authInfo);
            request.TimeoutMs = 15000;

            // The connection is disposed after the single read. A reply of another type becomes
            // null through `as`.
            using (var connection = new ServerConnection(request))
                return connection.ReceiveObject() as ArchiveServerInfo;
        }
        catch (ServerConnectionException e)
        {
            // Unreachable servers are logged only at debug level, while other errors go through
            // LogException.
            LogHost.LogDebugMessage("No access to the server " + e);
            return null;
        }
        catch (Exception e)
        {
            LogHost.LogException(e, "");
            return null;
        }
    }

    private static ServerUrls GetOptimizedServerUrls(SecServer serverToConnect, Guid observerId)
    {
        // When the target is the observing server itself, it is reached through the loopback
        // address on its configured port rather than through protocol-selected URLs.
        if (serverToConnect.Id == observerId)
            return new ServerUrls(HttpHelper.BuildUrl("127.0.0.1", serverToConnect.ServerNetworkInfo.Port), serverToConnect.Id);

        NetworkProtocol protocol = UserCredentialsController.GetNetworkProtocol();
        return serverToConnect.GetServerUrls(protocol);
    }
}
