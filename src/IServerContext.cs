/*
 * Gathers a server's identity, settings, state, health, licensing, replication info, drive health
 * and media-server realtime channels behind one interface. Lifecycle calls such as Initialize,
 * Restart and ResetState sit beside settable members like licenses, certificate, drive health and
 * read-only mode. Any holder of the context can therefore change these values while the server
 * runs.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using ClientServer = Gardalor.ClientServer;
using Config = Gardalor.Config;
using RealTimeFrameProviding = Gardalor.RealTimeFrameProviding;

public interface IServerContext
{
    Config.ServerSettings ServerSettings { get; }

    IArchiveService GetConfigStore();

    /// <summary>
    /// ServerSettings has only a getter, so new settings are applied through this method.
    /// </summary>
    void SetNewServerSettings(Config.ServerSettings settings);

    Guid ServerId { get; }

    int ServerPort { get; }

    ServerStates State { get; }

    bool IsRunning { get; }

    string ServerName { get; }

    string Description { get; }

    IncorrectConfigProblem ConfigProblem { get; }

    ClientServer.SubSystemStates SubSystemState { get; }

    ServerProblems Problems { get; }

    DateTime StartedAt { get; }

    void Initialize();

    bool IsHealthy();

    void Restart();

    ClientServer.ServerStateSaveable SaveState(ServerStateAccess serverStateAccess);

    void ResetState();

    /// <summary>
    /// Context, Extension, RuntimeInfo and Cache are typed object and must be cast by the caller.
    /// Among the object-typed members, only UserData can be set.
    /// </summary>
    object Context { get; }

    object Extension { get; }

    object UserData { get; set; }

    Config.LicParams LicenseParameters { get; set; }

    Config.LicParams UsedLicenses { get; set; }

    List<DriveHardwareSmartInfo> DriveHealth { get; set; }

    bool IsReplicationServer { get; }

    ClientServer.ReplicationInfo GetReplicationInfo();

    bool IsReadOnly { get; set; }

    LicenseStatus GetLicenseStatus();

    object RuntimeInfo { get; }

    byte[] Certificate { get; set; }

    object Cache { get; }

    #region MediaServer

    void DistributeCoreEvent(RealTimeFrameProviding.CoreEvent coreEvent);
    RealTimeFrameProviding.IRealTimeSystemEventsChannel ServerRealTimeSystemEventsChannel { get; }

    RealTimeFrameProviding.RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId);
    /// <summary>
    /// Adds an int num to the id lookup, while HasServerRealTimeCameraChannel tests presence by id
    /// alone.
    /// </summary>
    RealTimeFrameProviding.RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId, int num);
    IEnumerable<RealTimeFrameProviding.RealTimeCameraChannel> GetServerRealtimeCameraChannels();

    bool HasServerRealTimeCameraChannel(Guid channelId);

    #endregion MediaServer
}
