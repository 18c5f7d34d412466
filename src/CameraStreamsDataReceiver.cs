using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Gardalor.Config;
using Gardalor.DynamicDataCollecting;
using Gardalor.Network;

/// <summary>
/// Receiver of camera streams information from the servers.
/// </summary>
public class CameraStreamsDataReceiver : IDynamicDataReceiver<List<CameraStreamsInfo>>
{
    /// <summary>
    /// Applies to both the statistics request and the server-info request: 15000 ms is fifteen
    /// seconds.
    /// </summary>
    private const int RequestTimeoutMs = 15000;

    /// <summary>
    /// Cached server information by server identifier.
    /// </summary>
    private static readonly ConcurrentDictionary<Guid, ServerInfoEx> ServerInfoCache = new ConcurrentDictionary<Guid, ServerInfoEx>();

    /// <summary>
    /// Common configuration reader.
    /// </summary>
    private readonly ICommonConfigReader _commonConfigReader;

    /// <summary>
    /// Observer identifier.
    /// </summary>
    private readonly Guid _observerId;

    /// <summary>
    /// Identifiers of the servers that are not video analytics servers.
    /// </summary>
    public List<Guid> Sources
    {
        get
        {
            // No configuration yet means no servers, returned as an empty list rather than null.
            if (!_commonConfigReader.ConfigExists)
            {
                return new List<Guid>();
            }
            return _commonConfigReader.GetCommonConfig().Servers
                .Where(server => !server.IsVideoAnalyticsServer())
                .Select(server => server.Id)
                .ToList();
        }
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="observerId">Observer identifier.</param>
    /// <param name="commonConfigReader">Common configuration reader.</param>
    public CameraStreamsDataReceiver(Guid observerId, ICommonConfigReader commonConfigReader)
    {
        _observerId = observerId;
        _commonConfigReader = commonConfigReader;
    }

    /// <summary>
    /// Receiving camera streams information from the server.
    /// </summary>
    /// <param name="sourceId">Server identifier.</param>
    /// <returns>Camera streams information.</returns>
    public List<CameraStreamsInfo> ReceiveData(Guid sourceId)
    {
        try
        {
            // Every failure path returns an empty list, never null, so callers can flatten results
            // without checks.
            if (!_commonConfigReader.ConfigExists)
            {
                return new List<CameraStreamsInfo>();
            }

            var server = _commonConfigReader.GetCommonConfig().Servers.FirstOrDefault(secServer => secServer.Id == sourceId);
            if (server == null)
            {
                return new List<CameraStreamsInfo>();
            }

            // Servers without stream statistics support are skipped without sending the statistics
            // request.
            if (!IsStreamStatisticSupportedOnServer(server, _observerId))
            {
                return new List<CameraStreamsInfo>();
            }

            var authInfo = AuthInfo.GetCurrent();
            var request = new CameraStreamsInfoRequest(GetOptimizedServerUrls(server, _observerId), authInfo);
            request.TimeoutMs = RequestTimeoutMs;

            using (var connection = new ServerConnection(request))
            {
                // A response of any other type is treated the same as no data.
                var response = connection.ReceiveObject() as CameraStreamsInfoRequestResponse;
                if (response == null)
                {
                    return new List<CameraStreamsInfo>();
                }
                return response.ChannelsStreamsInfo;
            }
        }
        catch (ServerConnectionException ex)
        {
            LogHost.LogDebugMessage("No access to the server " + ex);
            return new List<CameraStreamsInfo>();
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Getting information about camera streams.");
            return new List<CameraStreamsInfo>();
        }
    }

    /// <summary>
    /// Checks whether the server supports stream statistics.
    /// </summary>
    /// <param name="foundedServer">Server.</param>
    /// <param name="observerId">Observer identifier.</param>
    /// <returns>True if supported.</returns>
    private static bool IsStreamStatisticSupportedOnServer(SecServer foundedServer, Guid observerId)
    {
        try
        {
            ServerInfoEx serverInfo;
            // A cached null entry is retried, so a server that gave no info is queried again on
            // the next collection.
            if (!ServerInfoCache.TryGetValue(foundedServer.Id, out serverInfo) || serverInfo == null)
            {
                var request = new ServerInfoRequest(GetOptimizedServerUrls(foundedServer, observerId))
                {
                    TimeoutMs = RequestTimeoutMs
                };
                serverInfo = ServerConnection.SendRequest(request) as ServerInfoEx;
                // The answer is cached even when it is null; a positive answer is never refreshed
                // while the process runs.
                ServerInfoCache[foundedServer.Id] = serverInfo;
            }
            return serverInfo != null && serverInfo.IsStreamStatisticSupported;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Getting the server urls, the local address for the observer's own server.
    /// </summary>
    /// <param name="serverToConnect">Server.</param>
    /// <param name="observerId">Observer identifier.</param>
    /// <returns>Server urls.</returns>
    private static ServerUrls GetOptimizedServerUrls(SecServer serverToConnect, Guid observerId)
    {
        // The observer's own server is reached on the loopback address with an empty second url,
        // skipping the network protocol choice.
        if (serverToConnect.Id == observerId)
        {
            return new ServerUrls(HttpHelper.BuildUrl("127.0.0.1", serverToConnect.Port), string.Empty);
        }
        // Other servers get urls chosen by the client's configured network protocol.
        NetworkProtocol protocol = UserCredentialsController.GetNetworkProtocol();
        return serverToConnect.GetServerUrls(protocol);
    }
}
