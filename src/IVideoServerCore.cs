/*
 * Core video server contract. It covers start, stop and running checks, state snapshots and
 * saving, identity and status properties, replication flags, two lock objects, and lookup of
 * realtime camera channels by id. Several members are marked obsolete, and their attribute
 * messages point to IVideoServerProvider or ICoreEventsDistributor methods.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

public interface IVideoServerCore
{
    void Start();
    bool IsRunning();
    void Stop();
    ServerStateSaveable CreateStateSnapshot(ServerStateAccess access);
    void Save();

    /// <summary>
    /// The attribute message points to IVideoServerProvider.GetServerSettings(). Each other
    /// obsolete member names its own replacement method in the same way.
    /// </summary>
    [Obsolete("Используйте сервис IVideoServerProvider.GetServerSettings()")]
    ServerSettings ServerSettings { get; }

    [Obsolete("Используйте сервис IVideoServerProvider.GetArchiveReader()")]
    IArchiveService GetArchiveReader();

    [Obsolete("Используйте сервис IVideoServerProvider.ApplyServerSettings()")]
    void SetNewServerSettings(ServerSettings settings);

    [Obsolete("Используйте сервис IVideoServerProvider.GetServerId()")]
    Guid ServerId { get; }

    [Obsolete("Используйте сервис IVideoServerProvider.GetServerNetworkSettings()")]
    ArchiveEventArgs ServerNetworkSettings { get; }

    [Obsolete("Используйте сервис IVideoServerProvider.GetServerState()")]
    ServerStates ServerState { get; }

    /// <summary>
    /// Read-only status members that have no obsolete replacement named.
    /// </summary>
    bool IsInitialized { get; }
    string ServerName { get; }
    string ServerDescription { get; }
    IncorrectConfigProblem ConfigProblem { get; }
    SubSystemStates SubSystemStates { get; }
    ServerProblems Problems { get; }
    DateTime StartTime { get; }

    [Obsolete("Используйте сервис IVideoServerProvider.GetTotalLicParams()")]
    LicParams LicenseParameters { get; }
    /// <summary>
    /// IsReplicationServer is read-only, while IsReplicationEnabled below can also be set.
    /// </summary>
    bool IsReplicationServer { get; }
    bool IsReplicationEnabled { get; set; }
    /// <summary>
    /// SyncRoot and StateLock are separate members that callers can lock on.
    /// </summary>
    object SyncRoot { get; }
    object StateLock { get; }

    ReplicationInfo GetReplicationInfo();
    IConfigWatcher GetServerInfo();

    /// <summary>
    /// Its attribute points to ICoreEventsDistributor.DistributeCoreEvent() rather than
    /// IVideoServerProvider.
    /// </summary>
    [Obsolete("Используйте сервис ICoreEventsDistributor.DistributeCoreEvent()")]
    void DistributeCoreEvent(CoreEvent coreEvent);

    IRealTimeSystemEventsChannel ServerRealTimeSystemEventsChannel { get; }
    RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId);
    /// <summary>
    /// This overload takes an extra int num alongside the channel id.
    /// </summary>
    RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId, int num);
    IEnumerable<RealTimeCameraChannel> GetServerRealtimeCameraChannels();
    /// <summary>
    /// The list of drive SMART info can be replaced as a whole through the setter.
    /// </summary>
    List<DriveHardwareSmartInfo> DriveSmartInfos { get; set; }
    bool IsChannelAvailable(Guid channelId);
}
