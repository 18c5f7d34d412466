/*
 * Exposes one process-wide server host through static members, so callers reach settings, state,
 * licensing, replication and camera channels without holding the host themselves. SetHost stores
 * the shared instance, and almost every member forwards to it. Members that test for a null host
 * return false, null, an empty list or a new object instead. The rest dereference it directly and
 * throw NullReferenceException if SetHost has not run or was given null. Several members are
 * marked obsolete in favour of the services named in their attributes.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

[Obsolete("Используйте сервис IVideoServerProvider (при необходимости добавляйте туда функции)")]
public static class ServerGateway
{
    /// <summary>
    /// This field is shared by every caller in the process, and the last SetHost call wins.
    /// </summary>
    private static Gardalor.IServerHost serverHost;

    public static void SetHost(Gardalor.IServerHost host) {
        serverHost = host;
    }

    /// <summary>
    /// Only a few members check this condition themselves, so code that may run before SetHost
    /// should test it first.
    /// </summary>
    public static bool IsServerCoreSet => serverHost != null;

    public static ServerSettings ServerSettings => serverHost.ServerSettings;

    [Obsolete("Используйте сервис IServerArchiveReaderProvider.GetArchiveReader()")]
    public static Gardalor.IArchiveReaderService GetArchiveReader() {
        return serverHost.GetArchiveReader();
    }

    public static void SetNewServerSettings(ServerSettings settings) {
        serverHost.SetNewServerSettings(settings);
    }

    [Obsolete("Используйте сервис IServerArchiveReaderProvider.GetServerId()")]
    public static Guid ServerId => serverHost.ServerId;

    [Obsolete("Используйте сервис IServerArchiveReaderProvider.GetServerId()")]
    public static int ServerPort => serverHost.ServerPort;

    [Obsolete("Используйте сервис IServerArchiveReaderProvider.GetServerState()")]
    public static ServerStates ServerState => serverHost.ServerState;

    /// <summary>
    /// Reads the host's IsLicensed flag.
    /// </summary>
    public static bool IsServerRunning => serverHost.IsLicensed;

    /// <summary>
    /// Reads the host's ServerName, while ServerDescription below reads ServerVersion.
    /// </summary>
    public static string ServerVersion => serverHost.ServerName;

    public static string ServerDescription => serverHost.ServerVersion;

    public static IncorrectConfigProblem ConfigProblem => serverHost.ConfigProblem;

    public static SubSystemStates SubSystemState => serverHost.SubSystemState;

    public static ServerProblems Problems => serverHost.Problems;

    /// <summary>
    /// Reads the host's StartTime.
    /// </summary>
    public static DateTime LastUpdateTime => serverHost.StartTime;

    public static void Start() {
        serverHost.Initialize();
    }

    /// <summary>
    /// Returns whatever the host's CanStop reports.
    /// </summary>
    public static bool CheckConnection() {
        return serverHost.CanStop();
    }

    /// <summary>
    /// Calls only the host's Shutdown, and nothing here starts the host again.
    /// </summary>
    public static void Reconnect() {
        serverHost.Shutdown();
    }

    public static ServerStateSaveable GetSaveableState(ServerStateAccess access) {
        return serverHost.LoadState(access);
    }

    public static void Save() {
        serverHost.SaveState();
    }

    [Obsolete("Используйте сервис IServerArchiveReaderProvider.GetTotalLicParams()")]
    public static LicParams LicenseParameters => serverHost.LicenseParameters;

    [Obsolete("Используйте сервис IServerArchiveReaderProvider.GetUsedLicParams()")]
    public static LicParams UsedLicenses => serverHost.UsedLicenses;

    public static List<DriveHardwareSmartInfo> DriveSmartInfos => serverHost.DrivesSmartInfo;

    /// <summary>
    /// Maps to the host's LocalState, while AdditionalData maps to RemoteState and SessionData
    /// reads and writes CustomData.
    /// </summary>
    public static object CustomData => serverHost.LocalState;

    public static object AdditionalData => serverHost.RemoteState;

    public static object SessionData {
        get => serverHost.CustomData;
        set => serverHost.CustomData = value;
    }

    public static bool IsReplicationServer {
        get {
            if(serverHost != null) {
                return serverHost.IsReplicationServer;
            } else {
                return false;
            }
        }
    }

    public static ReplicationInfo GetReplicationInfo() {
        if(serverHost != null) {
            return serverHost.GetReplicationInfo();
        } else {
            return null;
        }
    }

    /// <summary>
    /// Backed by the host's IsMaintenanceMode. Without a host it reads false and assignments are
    /// dropped.
    /// </summary>
    public static bool IsReplicationEnabled {
        get {
            if(serverHost != null) {
                return serverHost.IsMaintenanceMode;
            } else {
                return false;
            }
        }
        set {
            if(serverHost != null) {
                serverHost.IsMaintenanceMode = value;
            }
        }
    }

    public static Gardalor.IConfigProvider GetConfigProvider() {
        if(serverHost != null) {
            return serverHost.GetConfigProvider();
        } else {
            return null;
        }
    }

    /// <summary>
    /// Hands out the host's ServiceHandle as a lock object. Without a host each call creates a new
    /// object, so locks taken on it then do not exclude one another.
    /// </summary>
    public static object SyncRoot {
        get {
            if(serverHost != null) {
                return serverHost.ServiceHandle;
            } else {
                return new object();
            }
        }
    }

    /// <summary>
    /// Without a host, reads return null and writes are dropped.
    /// </summary>
    public static byte[] Certificate {
        get {
            if(serverHost != null) {
                return serverHost.CertificateData;
            } else {
                return null;
            }
        }
        set {
            if(serverHost != null) {
                serverHost.CertificateData = value;
            }
        }
    }

    /// <summary>
    /// Returns the host's LicenseKey, or null before a host is set.
    /// </summary>
    public static object Handle {
        get {
            if(serverHost != null) {
                return serverHost.LicenseKey;
            } else {
                return null;
            }
        }
    }

    /// <summary>
    /// Not guarded, so it throws if no host is set.
    /// </summary>
    public static void DistributeCoreEvent(CoreEvent coreEvent) {
        serverHost.DistributeCoreEvent(coreEvent);
    }
    public static IRealTimeSystemEventsChannel ServerRealTimeSystemEventsChannel => serverHost.ServerRealTimeSystemEventsChannel;

    public static RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId) {
        return serverHost.GetServerRealTimeCameraChannel(channelId);
    }

    /// <summary>
    /// This overload passes the extra number to the host unchanged.
    /// </summary>
    public static RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId, int num) {
        return serverHost.GetServerRealTimeCameraChannel(channelId, num);
    }

    /// <summary>
    /// Unlike the single-channel lookups, this tolerates a missing host by returning an empty list.
    /// </summary>
    internal static IEnumerable<RealTimeCameraChannel> GetServerRealtimeCameraChannels() {
        if(!IsServerCoreSet) {
            return new List<RealTimeCameraChannel>();
        } else {
            return serverHost.GetServerRealtimeCameraChannels();
        }
    }

    /// <summary>
    /// Passes the given id to the host's IsChannelEnabled.
    /// </summary>
    public static bool HasCameraChannel(Guid serverId) {
        return serverHost.IsChannelEnabled(serverId);
    }
}
