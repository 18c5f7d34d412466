/*
 * Static entry point that forwards server queries and commands to a single IVideoServerHost set by
 * SetHost, reading the current host on every call. Most members use the host directly and throw
 * NullReferenceException when no host is set. A smaller group checks for a missing host and
 * returns false, null, an empty list or a new object instead. Initialized says whether a host is
 * present, whereas IsInitialized asks the host itself and needs one.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Gardalor;
using Gardalor.IpDevices;
using Gardalor.ClientServer;
using Gardalor.IpDevices.Util;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

[Obsolete("Используйте сервис IVideoServerProvider (при необходимости добавляйте туда функции)")]
public static class VideoServerFacade
{
    private static IVideoServerHost _host;

    public static void SetHost(IVideoServerHost host)
    {
        // No check is made: passing null takes the facade back to the state with no host.
        _host = host;
    }

    public static bool Initialized
    {
        get { return _host != null; }
    }

    [Obsolete("Используйте сервис IVideoServerProvider.GetServerSettings()")]
    public static ServerSettings ServerSettings
    {
        get { return _host.ServerSettings; }
    }

    [Obsolete("Используйте сервис IVideoServerProvider.GetArchiveReader()")]
    public static IArchiveQueryService GetArchiveReader()
    {
        return _host.GetArchiveReader();
    }

    [Obsolete("Используйте сервис IVideoServerProvider.ApplyServerSettings()")]
    public static void SetNewServerSettings(ServerSettings settings)
    {
        _host.SetNewServerSettings(settings);
    }

    [Obsolete("Используйте сервис IVideoServerProvider.GetServerId()")]
    public static Guid ServerSenderId
    {
        get { return _host.ServerId; }
    }
    
    [Obsolete("Используйте сервис IVideoServerProvider.GetServerNetworkSettings()")]
    public static ServerEndpoint ServerNetworkSettings
    {
        get { return _host.ServerNetworkSettings; }
    }
    
    [Obsolete("Используйте сервис IVideoServerProvider.GetServerState()")]
    public static ServerStates ServerState
    {
        get { return _host.ServerState; }
    }
    public static bool IsInitialized
    {
        // Unlike Initialized, this reads the host's own flag and throws when no host is set.
        get { return _host.IsInitialized; }
    }

    public static string ServerName
    {
        get { return _host.ServerName; }
    }

    public static string ServerDescription
    {
        get { return _host.ServerDescription; }
    }

    public static IncorrectConfigProblem ConfigProblem
    {
        get { return _host.ConfigProblem; }
    }

    /// <summary>
    /// Режим работы сервера.
    /// </summary>
    public static Gardalor.ClientServer.SubSystemStates SubSystemState
    {
        get { return _host.SubSystemState; }
    }

    public static ServerProblems Problems
    {
        get { return _host.Problems; }
    }

    /// <summary>
    /// Время последнего запуска.
    /// </summary>
    public static DateTime StartedAt
    {
        get { return _host.StartedAt; }
    }

    public static void Initialize()
    {
        _host.Initialize();
    }

    public static bool CheckHealth()
    {
        return _host.CheckHealth();
    }

    public static void Shutdown()
    {
        _host.Shutdown();
    }

    public static Gardalor.ClientServer.ServerStateSaveable GetStateSnapshot(ServerStateAccess access)
    {
        return _host.GetStateSnapshot(access);
    }

    public static void Reload()
    {
        _host.Reload();
    }

    /// <summary>
    /// Информация о запущенном видеосервере.
    /// </summary>
    [Obsolete("Используйте сервис IVideoServerProvider.GetTotalLicParams()")]
    public static Gardalor.Config.LicParams LicenseParameters
    {
        get { return _host.LicenseParameters; }
    }

    public static List<DriveHardwareSmartInfo> DriveSmartInfos
    {
        get { return _host.DriveSmartInfos; }
    }

    public static bool IsReplicationServer
    {
        // From here on, several members fall back to false or null when no host is set instead of
        // throwing.
        get { return _host == null ? false : _host.IsReplicationServer; }
    }

    public static bool IsRegionalServer // Должен ли сервер работать с Базами Регионов
    {
        // Read from the host's LicenseParameters.VideoAnalystServerLicense, or false when no host
        // is set.
        get { return _host == null ? false : _host.LicenseParameters.VideoAnalystServerLicense; }
    }

    public static Gardalor.ClientServer.ReplicationInfo GetReplicationInfo()
    {
        return _host == null ? null : _host.GetReplicationInfo();
    }

    public static bool IsMaintenanceMode
    {
        get { return _host == null ? false : _host.IsMaintenanceMode; }
        // Without a host the setter does nothing and the getter gives false.
        set { if (_host != null) _host.IsMaintenanceMode = value; }
    }

    public static IConfigChangeTracker GetServerStatistics()
    {
        return _host == null ? null : _host.GetServerStatistics();
    }

    //Lock объекта НЕ ДОПУСКАЕТСЯ
    public static object UserData
    {
        // Without a host every read gives a new object, so two reads never return the same
        // instance.
        get { return _host == null ? new object() : _host.UserData; }
    }

    public static object RuntimeData
    {
        get { return _host == null ? null : _host.RuntimeData; }
    }

    /// <summary>
    /// Сервер проигрывания: вызов «DistributeCoreEvent» соответствует получению одного из Update-пакетов от сервера записи 
    /// (информация о пакете и пакет записываются в специальную очередь, в цикле, производящем проигрывание данных)
    /// </summary>
    /// <param name="coreEvent"></param>
    [Obsolete("Используйте сервис ICoreEventsDistributor.DistributeCoreEvent()")]
    public static void DistributeCoreEvent(CoreEvent coreEvent)
    {
        // Forwards directly, so it throws when no host is set.
        _host.DistributeCoreEvent(coreEvent);
    }

    /// <summary>
    /// Канал трансляции данных видеосервера о событиях в реальном времени
    /// </summary>
    public static IRealTimeSystemEventsChannel ServerRealTimeSystemEventsChannel
    {
        get { return _host.ServerRealTimeSystemEventsChannel; }
    }

    /// <summary>
    /// Получить канал видеопотока с камеры по ее ID без учета переодизации.
    /// </summary>
    /// <param name="channelId">ID камеры</param>
    /// <returns></returns>
    public static RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId)
    {
        // Forwards directly and throws when no host is set; the lookup itself is done by the host.
        return _host.GetServerRealTimeCameraChannel(channelId);
    }

    /// <summary>
    /// Получить канал видеопотока с камеры по ее ID с учетом переодизации.
    /// </summary>
    /// <param name="channelId">ID камеры</param>
    /// <param name="num">Номер переодизации (Current = -1, origin = 0)</param>
    /// <returns></returns>
    public static RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId, int num)
    {
        return _host.GetServerRealTimeCameraChannel(channelId, num);
    }

    /// <summary>
    /// Получить каналы видеопотоков со всех камер.
    /// </summary>
    /// <returns></returns>
    internal static IEnumerable<RealTimeCameraChannel> GetServerRealtimeCameraChannels()
    {
        // Checks Initialized and returns an empty list rather than throwing, unlike the other
        // channel lookups.
        if (!Initialized)
            return new List<RealTimeCameraChannel>();
        return _host.GetServerRealtimeCameraChannels();
    }

    public static bool IsChannelOnline(Guid channelId)
    {
        // Forwards directly, so it throws when no host is set.
        return _host.IsChannelOnline(channelId);
    }
}
