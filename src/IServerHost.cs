/*
 * The main server host. It exposes settings, identity, port, state and problems, and a start, stop
 * and save lifecycle. It also holds license data, replication and drive SMART information, and
 * gives access to real-time camera channels and the system events channel.
 */
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using System;
using System.Collections.Generic;

public interface IServerHost
{
    ServerSettings ServerSettings { get; }

    IStorageSizeProvider GetStorageSizeProvider();

    void SetNewServerSettings(ServerSettings settings);

    Guid ServerId { get; }

    int ServerPort { get; }

    ServerStates ServerState { get; }

    bool IsRunning { get; }

    string HostName { get; }

    string ConfigPath { get; }

    IncorrectConfigProblem ConfigProblem { get; }

    SubSystemStates SubSystemState { get; }

    ServerProblems Problems { get; }

    DateTime StartedAt { get; }

    void Start();

    bool IsReady();

    void Stop();

    ServerStateSaveable GetStateSaveable(ServerStateAccess access);

    void Save();

    object PluginData { get; }

    object UserData { get; }

    object CustomData { get; set; }

    /// <summary>
    /// Dispatches a numbered command to an extension by id, with a target and an argument. The
    /// argument and result are plain objects, so callers must cast them.
    /// </summary>
    object InvokeExtension(Guid extensionId, int command, Guid targetId, object argument);

    /// <summary>
    /// LicenseParameters and UsedLicenses share the LicParams type, and both can be set from
    /// outside.
    /// </summary>
    LicParams LicenseParameters { get; set; }

    LicParams UsedLicenses { get; set; }

    List<DriveHardwareSmartInfo> DrivesSmartInfo { get; set; }

    bool IsReplicationServer { get; }

    ReplicationInfo GetReplicationInfo();

    bool IsDiagnosticsEnabled { get; set; }

    IConfigWatcher GetDataContext();

    object CacheData { get; }

    byte[] LicenseData { get; set; }

    object StateData { get; }

    List<INamedDisposable> Listeners { get; }

    void DistributeCoreEvent(CoreEvent coreEvent);

    IRealTimeSystemEventsChannel ServerRealTimeSystemEventsChannel { get; }

    /// <summary>
    /// Two overloads look up a real-time channel by id, the second with an extra number. HasChannel
    /// and the enumeration method cover the rest of the channel access.
    /// </summary>
    RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId);

    RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId, int num);

    IEnumerable<RealTimeCameraChannel> GetServerRealtimeCameraChannels();

    bool HasChannel(Guid channelId);
}
