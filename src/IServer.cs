using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

public interface IServer {
    ServerSettings ServerSettings { get; }

    /// <summary>
    /// Доступ к архиву
    /// </summary>
    [Obsolete("Используйте сервис IServerArchiveReaderProvider.GetArchiveReader()")]
    IArchiveQuery GetLegacyArchiveReader();

    /// <summary>
    /// ServerSettings is read-only, so this method is the only way this interface offers to replace
    /// the settings.
    /// </summary>
    void SetNewServerSettings(ServerSettings settings);

    /// <summary>
    /// GUID сервера
    /// </summary>
    [Obsolete("Используйте сервис IServerArchiveReaderProvider.GetServerId()")]
    Guid ServerId { get; }

    /// <summary>
    /// Порт, который сервер будет слушать на наличие клиентов
    /// </summary>
    [Obsolete("Используйте сервис IServerArchiveReaderProvider.GetServerPort()")]
    int ServerPort { get; }

    /// <summary>
    /// Состояние сервера (это именно состояние, не проблемы)
    /// </summary>
    [Obsolete("Используйте сервис IServerArchiveReaderProvider.GetServerState()")]
    ServerStates ServerState { get; }
    /// <summary>
    /// The online flag is exposed apart from ServerState, so one cannot be read from the other.
    /// </summary>
    bool IsOnline { get; }

    string ServerAddress { get; }
    string ServerLabel { get; }
    IncorrectConfigProblem ConfigProblem { get; }

    /// <summary>
    /// Состояния основных подсистем сервера
    /// </summary>
    SubSystemStates SubSystemState { get; }

    /// <summary>
    /// Проблемы сервера
    /// </summary>
    ServerProblems ActiveProblems { get; }

    DateTime StartedAt { get; }

    void RefreshState();
    /// <summary>
    /// Reports failure as false instead of throwing, so callers must check the result.
    /// </summary>
    bool TryFlushState();

    void ResetCounters();

    /// <summary>
    /// The access argument decides which saveable view of the state is built.
    /// </summary>
    ServerStateSaveable GetSaveableState(ServerStateAccess serverStateAccess);

    void ShutdownServices();

    /// <summary>
    /// Typed as object, so callers must cast it to the type the implementation stores.
    /// </summary>
    object CachedState { get; }

    /// <summary>
    /// Exposed so outside code can lock on the same object as the server when it touches shared
    /// server state.
    /// </summary>
    object SyncLock { get; }

    /// <summary>
    /// Free slot for caller data; the interface itself puts no type on it.
    /// </summary>
    object UserData { get; set; }

    /// <summary>
    /// Полное количество лицензированных ресурсов.
    /// </summary>
    [Obsolete("Используйте сервис IServerArchiveReaderProvider.GetTotalLicParams()")]
    LicParams LicenseParameters { get; set; }

    /// <summary>
    /// Количество фактически задействованных ресурсов (для полезных каналов).
    /// </summary>
    [Obsolete("Используйте сервис IServerArchiveReaderProvider.GetUsedLicParams()")]
    LicParams UsedLicenses { get; set; }

    /// <summary>
    /// The list itself is settable, so readers may see it replaced as a whole.
    /// </summary>
    List<DriveHardwareSmartInfo> DriveSmartInfos { get; set; }

    bool IsReplicationServer { get; }
    ReplicationInfo GetReplicationInfo();
    bool AutoUpdateEnabled { get; set; }
    IConfigConsumer GetHardwareInventory();
    object ExtensionHost { get; }
    /// <summary>
    /// Raw license bytes are settable, so they can be swapped while the server runs.
    /// </summary>
    byte[] LicenseData { get; set; }
    object ConnectionPool { get; }
    /// <summary>
    /// Pushes one core event out through the server's distribution path.
    /// </summary>
    void DistributeCoreEvent(CoreEvent coreEvent);

    IRealTimeSystemEventsChannel ServerRealTimeSystemEventsChannel { get; }
    /// <summary>
    /// Overload without num. As the next overload states, only a num greater than 0 marks the
    /// channel as used, so this one cannot mark it.
    /// </summary>
    RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId);

    /// <summary>
    /// Get real time channel on the server
    /// </summary>
    /// <param name="channelId"></param>
    /// <param name="num">if > 0 then channel marked as used</param>
    RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId, int num);
    /// <summary>
    /// Enumerates every real-time camera channel this server holds.
    /// </summary>
    IEnumerable<RealTimeCameraChannel> GetServerRealtimeCameraChannels();

    /// <summary>
    /// Per-channel access check by id alone, with no user argument.
    /// </summary>
    bool HasChannelAccess(Guid id);
}
