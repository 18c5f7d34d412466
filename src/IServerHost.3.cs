/*
 * Contract of the running server as its services see it: identity, state and problems, settings
 * and common config, licensing, certificate, replication, drive health, plugins, client sessions
 * and real-time channels. It exposes four lock objects, for config, state, dispatch and the
 * server, plus paired try-lock and unlock calls for config updates and for server state. Channels
 * can be looked up by id, with or without a number, added, listed, and checked for being owned or
 * reserving.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

public interface IServerHost
{
    ServerSettings ServerSettings { get; }

    IArchiveStorage GetArchiveReader();

    void SetNewServerSettings(ServerSettings settings);

    Guid ServerId { get; }

    ServerStates State { get; }

    bool IsInitialized { get; }

    string Description { get; }

    string Version { get; }

    IncorrectConfigProblem ConfigProblem { get; }

    SubSystemStates SubSystemState { get; }

    ServerProblems Problems { get; }

    DateTime StartedAt { get; }

    void ResetInitCounter();

    void SetNewCommonConfig(CommonConfig newCommonConfig);

    /// <summary>
    /// Takes three lists of channel ids: added, removed and changed.
    /// </summary>
    void Cloud_ReInitChannelsForClient(List<Guid> addedChannels, List<Guid> removedChannels, List<Guid> changedChannels);

    /// <summary>
    /// Returns a bool telling whether the lock was taken; UnlockUpdateConfig is the matching
    /// release.
    /// </summary>
    bool TryLockUpdateConfig();

    void UnlockUpdateConfig();

    /// <summary>
    /// Takes an access mode and returns a saveable state object; UnlockServerState is its
    /// counterpart.
    /// </summary>
    ServerStateSaveable TryLockServerState(ServerStateAccess access);

    void UnlockServerState();

    object ConfigLock { get; }

    object StateLock { get; }

    object PluginStore { get; set; }

    object ProcessPluginCommand(Guid channelId, int clientId, Guid pluginId, object cmdObj);

    LicParams LicenseParameters { get; set; }

    LicParams UsedLicenses { get; set; }

    List<DriveHardwareSmartInfo> DriveSmartInfos { get; set; }

    bool IsReplicationServer { get; }

    ReplicationInfo GetReplicationInfo();

    bool IsLicenseActive { get; set; }

    IConfigListener GetGatewayController();

    object DispatchLock { get; }

    byte[] CertificateData { get; set; }

    object ServerLock { get; }

    List<INamedService> ClientSessions { get; }

    void DistributeCoreEvent(CoreEvent coreEvent);

    IRealTimeSystemEventsChannel ServerRealTimeSystemEventsChannel { get; }

    RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId);

    void AddChannel(RealTimeCameraChannel channel);

    RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId, int num);

    Dictionary<Guid, RealTimeCameraChannel> GetServerRealtimeCameraChannels();

    bool IsMyChannel(Guid chId);

    bool IsReservingChannel(Guid chId);
}
