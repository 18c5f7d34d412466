/*
 * Fetches the camera stream list of one configured server for a dynamic data collector. The
 * collector can read ServerIds to learn its sources and calls ReceiveData once per source.
 * ReceiveData looks up the server in the current config and first asks it, with a server-info
 * request, whether it supports stream statistics. Only then does it send the streams request,
 * authenticated as the session user or else as the config's super user. Every missing config,
 * server or response, and every caught exception, gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.ClientServer.ClientLib;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.DynamicDataCollecting;
using log4net;

public class CameraStreamsReceiver : IDynamicDataReceiver<List<CameraStreamsInfo>>
{
    /// <summary>
    /// Invoked afresh on each ServerIds read and each ReceiveData call, so config changes between
    /// calls are seen; a null result is treated as having no servers.
    /// </summary>
    private readonly Func<CommonConfig> _commonConfigGetter;
    /// <summary>
    /// Compared with each server's id in GetOptimizedServerUrl to decide whether to connect over
    /// loopback.
    /// </summary>
    private readonly Guid _observerId;

    public List<Guid> ServerIds
    {
        // Builds a new list on every read, so callers can change it without affecting the config;
        // with a null config it is empty.
        get
        {
            List<Guid> ids = new List<Guid>();
            CommonConfig config = _commonConfigGetter();
            if (config == null)
            {
                return ids;
            }

            ids.AddRange(config.Servers.Select((secServer) => { return secServer.Id; }));
            return ids;
        }
    }

    public CameraStreamsReceiver(Guid observerId, Func<CommonConfig> commonConfigGetter)
    {
        _observerId = observerId;
        _commonConfigGetter = commonConfigGetter;
    }

    public List<CameraStreamsInfo> ReceiveData(Guid sourceId)
    {
        try
        {
            CommonConfig config = _commonConfigGetter();
            if (config == null)
            {
                return new List<CameraStreamsInfo>();
            }

            // An id missing from the current config, e.g. a server removed since the last
            // ServerIds read, yields an empty list.
            SecServer server = config.Servers.FirstOrDefault(secServer => secServer.Id == sourceId);
            if (server == null)
            {
                return new List<CameraStreamsInfo>();
            }

            // Costs a separate server-info round trip before the streams request on every call.
            if (!IsStreamStatisticSupportedOnServer(server, _observerId))
            {
                return new List<CameraStreamsInfo>();
            }

            // Super user credentials are only the fallback; a logged-in session user replaces
            // them.
            User superUser = AppHelpers.CommonConfigHelper.SuperUserFromConfig(config);
            AuthInfo authInfo = AuthInfo.CreateFromStrings(superUser.Name, superUser.PassHash);
            User currentUser = SessionManager.CurrentUser;
            if (currentUser != null)
            {
                authInfo = currentUser.GetAuthInfo();
            }

            CameraStreamsInfoRequest request =
                new CameraStreamsInfoRequest(GetOptimizedServerUrl(server, _observerId), authInfo);
            request.TimeoutMs = 15000;
            using (ArchiveFramePartEnumerator client = new ArchiveFramePartEnumerator(request))
            {
                // A response of any other type is treated as no streams rather than as an error.
                CameraStreamsInfoRequestResponse response = client.GetResponse() as CameraStreamsInfoRequestResponse;
                if (response == null)
                {
                    return new List<CameraStreamsInfo>();
                }

                return response.ChannelsStreamsInfo;
            }
        }
        catch (ServerConnectionException connectionException)
        {
            LogHost.LogDebugMessage("Нет доступа к серверу " + connectionException);
            return new List<CameraStreamsInfo>();
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Получение инфы о потоках камеры.");
            return new List<CameraStreamsInfo>();
        }
    }

    /// <summary>
    /// Returns false when the reply is not a ServerInfoEx, when the flag is off, or when anything
    /// throws, so the caller sees such servers as having no streams.
    /// </summary>
    private static bool IsStreamStatisticSupportedOnServer(SecServer foundedServer, Guid observerId)
    {
        try
        {
            ServerInfoEx serverInfo =
                    ArchiveFramePartEnumerator.GetServerInfoNoThrow(
                        new ServerInfoRequest(GetOptimizedServerUrl(foundedServer, observerId))
                        {
                            TimeoutMs = 15000
                        }) as
                    ServerInfoEx;
            return serverInfo != null && serverInfo.IsStreamStatisticSupported;
        }
        catch (Exception)
        {
            return false;
        }
    }

    private static string GetOptimizedServerUrl(SecServer serverToConnect, Guid observerId)
    {
        if (serverToConnect.Id == observerId)
        {
            return WebUtilities.BuildServerUrl("127.0.0.1", serverToConnect.Port);
        }

        return WebUtilities.BuildServerUrl(serverToConnect.Ip, serverToConnect.Port);
    }
}
