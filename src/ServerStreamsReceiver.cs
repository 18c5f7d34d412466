/*
 * Fetches camera stream information from one configured server at a time for a dynamic data
 * collector. Sources lists the server ids in the common config. ReceiveData looks the server up,
 * asks whether it supports stream statistics, then requests the streams info. Capability answers
 * are kept in a static cache shared by all instances. Every failure path returns an empty list, so
 * an unreachable server looks the same as one with no cameras.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Gardalor.Config;
using Gardalor.DynamicDataCollecting;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Получение информации о количестве потоков серверов Tetra.
/// </summary>
public class ServerStreamsReceiver : IDynamicDataReceiver<List<CameraStreamsInfo>>
{
    private readonly ICommonConfigReader _commonConfigReader;

    private readonly Guid _observerId;

    /// <summary>
    /// Идентификаторы серверов с которых получать данные.
    /// </summary>
    public List<Guid> Sources
    {
        get
        {
            // Builds a new list on each call, which is empty when no common config exists.
            List<Guid> serverIds = new List<Guid>();
            if (!_commonConfigReader.ConfigExists)
            {
                return serverIds;
            }

            CommonConfig commonConfig = _commonConfigReader.GetCommonConfig();
            serverIds.AddRange(commonConfig.Servers.Select(secServer => secServer.Id));
            return serverIds;
        }
    }

    /// <summary>
    /// ctor
    /// </summary>
    public ServerStreamsReceiver(Guid observerId, ICommonConfigReader commonConfigReader)
    {
        _observerId = observerId;
        _commonConfigReader = commonConfigReader;
    }

    /// <summary>
    /// Keyed by server id and shared by the whole process. A non-null entry is never refreshed, so
    /// a server's capability is checked once per process.
    /// </summary>
    private static readonly ConcurrentDictionary<Guid, ServerInfoEx> ServerInfoCache = new ConcurrentDictionary<Guid, ServerInfoEx>();

    /// <summary>
    /// Получение информации о потоках камер сервера
    /// </summary>
    /// <returns>Список с информацией.</returns>
    public List<CameraStreamsInfo> ReceiveData(Guid sourceId)
    {
        try
        {
            if (!_commonConfigReader.ConfigExists)
            {
                return new List<CameraStreamsInfo>();
            }
            // An id missing from the current config, or a server without stream statistics, gives
            // an empty list rather than an error.
            SecServer foundedServer = _commonConfigReader.GetCommonConfig().Servers.FirstOrDefault(secServer => secServer.Id == sourceId);
            if (foundedServer == null)
            {
                return new List<CameraStreamsInfo>();
            }

            if (!IsStreamStatisticSupportedOnServer(foundedServer, _observerId))
            {
                return new List<CameraStreamsInfo>();
            }

            AuthInfo authInfo = AuthInfo.GetCurrent();
            // The URL comes from GetOptimizedServerUrl, so the observer's own server is reached
            // through loopback.
            CameraStreamsInfoRequest request = new CameraStreamsInfoRequest(new ServerUrls(GetOptimizedServerUrl(foundedServer, _observerId)), authInfo); //значение из конфигурационного файла
            request.TimeoutMs = 15000;
            using (ServerConnection serverConnection = new ServerConnection(request))
            {
                // Any other reply type becomes null through the as cast and also yields an empty
                // list.
                var response = serverConnection.ReceiveObject() as CameraStreamsInfoRequestResponse;
                if (response == null)
                {
                    return new List<CameraStreamsInfo>();
                }
                return response.ChannelsStreamsInfo;
            }
        }
        catch (ServerConnectionException ex)
        {
            // Connection failures are logged as warnings and all other exceptions go through
            // LogException; both paths return an empty list.
            LogHost.LogWarning("Нет доступа к серверу " + ex);
            return new List<CameraStreamsInfo>();
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Получение инфы о потоках камеры.");
            return new List<CameraStreamsInfo>();
        }
    }

    private static bool IsStreamStatisticSupportedOnServer(SecServer foundedServer, Guid observerId)
    {
        try
        {
            ServerInfoEx serverInfo;
            // A cached null counts as a miss, so a server that returned no ServerInfoEx is asked
            // again on the next call.
            if (!ServerInfoCache.TryGetValue(foundedServer.Id, out serverInfo) || serverInfo == null)
            {
                serverInfo = ServerConnection.SendRequest(new ServerInfoRequest(new ServerUrls(GetOptimizedServerUrl(foundedServer, observerId))) { TimeoutMs = 15000 }) as ServerInfoEx;
                ServerInfoCache[foundedServer.Id] = serverInfo;
            }
            
            return serverInfo != null && serverInfo.IsStreamStatisticSupported;
        }
        catch (Exception)
        {
            // An exception is not cached, so the next call retries the request.
            return false;
        }
    }

    private static string GetOptimizedServerUrl(SecServer serverToConnect, Guid observerId)
    {
        if (serverToConnect.Id == observerId)
        {
            return HttpHelper.BuildUrl("127.0.0.1", serverToConnect.Port);
        }
        return HttpHelper.BuildUrl(serverToConnect.Ip, serverToConnect.Port);
    }
}
