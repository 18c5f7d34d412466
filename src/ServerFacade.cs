/*
 * Holds one process-wide server host, set through SetServerInstance, and re-exposes its settings,
 * state, licensing, locks, event distribution, camera channels and plugin commands as static
 * members. Most members forward to the host with no null check, so SetServerInstance must run
 * before they are used. HasServer, IsReplicationServerActive, GetReplicationInfo,
 * ReplicationEnabled, GetGatewayController, ServerLockObject, ServerKeyBytes and ServerStateObject
 * tolerate a missing host. Several facade names differ from the host members they read, such as
 * ServerHostName reading Version, so the forwarded member defines each value.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

public static class ServerFacade {
    static IServerHost _server;

    public static void SetServerInstance(IServerHost server) {
        // Replaces the host outright; null returns the null-tolerant members to their defaults,
        // and the remaining members then throw NullReferenceException.
        _server = server;
    }

    public static bool HasServer => _server != null;

    #region Server

    public static ServerSettings ServerSettings => _server.ServerSettings;

    public static IArchiveStorage GetArchiveReader() {
        return _server.GetArchiveReader();
    }

    public static void SetNewServerSettings(ServerSettings settings) {
        _server.SetNewServerSettings(settings);
    }

    public static Guid ServerId => _server.ServerId;

    public static ServerStates ServerState => _server.State;

    public static bool IsRunning => _server.IsInitialized;

    public static string ServerDescription =>
        _server.Description;

    public static string ServerHostName =>
        _server.Version;

    public static IncorrectConfigProblem IncorrectConfigProblem =>
        _server.ConfigProblem;

    public static SubSystemStates SubSystemStates =>
        _server.SubSystemState;

    public static ServerProblems ServerProblems =>
        _server.Problems;

    public static DateTime StartTime =>
        _server.StartedAt;

    public static void ResetInitCounter() {
        _server.ResetInitCounter();
    }

    public static void ReinitChannelsForClient(List<Guid> addedChannels, List<Guid> removedChannels, List<Guid> changedChannels) {
        _server.Cloud_ReInitChannelsForClient(addedChannels, removedChannels, changedChannels);
    }

    /// <summary>
    /// This and UnlockConfigUpdate only forward, so any pairing or reentrancy rule for the lock is
    /// decided by the host.
    /// </summary>
    public static bool TryLockConfigUpdate() {
        return _server.TryLockUpdateConfig();
    }

    public static void UnlockConfigUpdate() {
        _server.UnlockUpdateConfig();
    }

    /// <summary>
    /// Hands the access mode to the host and returns its ServerStateSaveable unchanged;
    /// UnlockServerState likewise just forwards.
    /// </summary>
    public static ServerStateSaveable TryLockServerState(ServerStateAccess access) {
        return _server.TryLockServerState(access);
    }

    public static void UnlockServerState() {
        _server.UnlockServerState();
    }

    public static LicParams LicenseParameters => _server.LicenseParameters;

    public static LicParams UsedLicenses => _server.UsedLicenses;

    public static List<DriveHardwareSmartInfo> DriveSmartInfos =>
        _server.DriveSmartInfos;

    /// <summary>
    /// ServerUserData and ServerCacheData return whatever the host's ConfigLock and StateLock give,
    /// typed only as object.
    /// </summary>
    public static object ServerUserData => _server.ConfigLock;

    public static object ServerCacheData => _server.StateLock;

    public static object ServerPayload {
        get => _server.PluginStore;
        set => _server.PluginStore = value;
    }

    /// <summary>
    /// Without a host this reads false rather than throwing.
    /// </summary>
    public static bool IsReplicationServerActive => _server?.IsReplicationServer ?? false;

    public static ReplicationInfo GetReplicationInfo() {
        return _server == null
            ? null
            : _server.GetReplicationInfo();
    }

    public static bool ReplicationEnabled {
        // Reads and writes the host's IsLicenseActive; with no host the getter gives false and the
        // setter drops the value silently.
        get => _server?.IsLicenseActive ?? false;
        set {
            if (_server == null) return;
            _server.IsLicenseActive = value;
        }
    }

    public static IConfigListener GetGatewayController() {
        return _server == null
            ? null
            : _server.GetGatewayController();
    }

    /// <summary>
    /// With no host each read returns a new object instead of null, so a lock statement on it does
    /// not throw ArgumentNullException.
    /// </summary>
    public static object ServerLockObject =>
        _server == null ? new object() : _server.DispatchLock;

    public static byte[] ServerKeyBytes {
        // Gets or sets the host's CertificateData; with no host, reads give null and writes are
        // dropped.
        get => _server?.CertificateData;
        set {
            if (_server == null) return;
            _server.CertificateData = value;
        }
    }

    /// <summary>
    /// Unlike ServerLockObject, this yields null when there is no host.
    /// </summary>
    public static object ServerStateObject =>
        _server?.ServerLock;

    #endregion

    #region EventsRealtime

    /// <summary>
    /// Returns the host's ClientSessions list under this name.
    /// </summary>
    public static List<INamedService> ServerEventRecords =>
        _server.ClientSessions;

    public static void DistributeCoreEvent(CoreEvent coreEvent) {
        _server.DistributeCoreEvent(coreEvent);
    }

    public static IRealTimeSystemEventsChannel ServerRealTimeSystemEventsChannel =>
        _server.ServerRealTimeSystemEventsChannel;

    #endregion

    #region CameraRealtime

    public static RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId) {
        return _server.GetServerRealTimeCameraChannel(channelId);
    }

    public static void AddChannel(RealTimeCameraChannel channel) {
        _server.AddChannel(channel);
    }

    public static RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId, int num) {
        return _server.GetServerRealTimeCameraChannel(channelId, num);
    }

    public static Dictionary<Guid, RealTimeCameraChannel> GetServerRealtimeCameraChannels() {
        return _server.GetServerRealtimeCameraChannels();
    }

    public static bool IsMyChannel(Guid channelId) {
        return _server.IsMyChannel(channelId);
    }

    public static bool IsReservingChannel(Guid channelId) {
        return _server.IsReservingChannel(channelId);
    }

    #endregion

    #region PluginRealtime

    /// <summary>
    /// Passes the channel, client, plugin id and untyped command to the host and returns its
    /// untyped result unchanged.
    /// </summary>
    public static object ProcessPluginCommand(Guid channelId, int clientId, Guid pluginId, object cmdObj) {
        return _server.ProcessPluginCommand(channelId, clientId, pluginId, cmdObj);
    }

    #endregion
}
