/*
 * Contract for a hosted server. It covers identity, port, names and start time, plus state,
 * subsystem and problem reports. Lifecycle runs through Start, Stop, Restart and Reload. It also
 * holds settings, license, drive and replication data, saves state, and executes requests. Access
 * to real-time camera and system-event channels comes through it too.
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

    IArchiveStorage GetStateStore();

    void SetNewServerSettings(ServerSettings settings);

    Guid ServerId { get; }

    int ServerPort { get; }

    ServerStates State { get; }

    bool IsRunning { get; }

    string HostName { get; }

    string DisplayName { get; }

    IncorrectConfigProblem ConfigProblem { get; }

    SubSystemStates SubSystems { get; }

    ServerProblems Problems { get; }

    DateTime StartTime { get; }

    void Start();

    /// <summary>
    /// Stop returns a bool, unlike Start and Restart, so callers can learn whether stopping went
    /// through.
    /// </summary>
    bool Stop();

    void Restart();

    ServerStateSaveable SaveState(ServerStateAccess access);

    void Reload();

    object Tag { get; }

    object Context { get; }

    object UserData { get; set; }

    /// <summary>
    /// A request names its target, an integer code and a request id, and passes an untyped argument
    /// in and an untyped result out.
    /// </summary>
    object ExecuteRequest(Guid targetId, int code, Guid requestId, object argument);

    LicParams LicenseParameters { get; set; }

    LicParams UsedLicenses { get; set; }

    List<DriveHardwareSmartInfo> DriveSmartInfos { get; set; }

    bool IsReplicationServer { get; }

    ReplicationInfo GetReplicationInfo();

    bool AutoStart { get; set; }

    IConfigResolver GetLicenseInfo();

    object Cache { get; }

    byte[] ConfigBytes { get; set; }

    object Owner { get; }

    List<IPlugin2> ChannelSnapshots { get; }

    void DistributeCoreEvent(CoreEvent coreEvent);

    IRealTimeSystemEventsChannel ServerRealTimeSystemEventsChannel { get; }

    RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId);

    RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId, int num);

    IEnumerable<RealTimeCameraChannel> GetServerRealtimeCameraChannels();

    bool IsChannelAccessible(Guid channelId);
}
