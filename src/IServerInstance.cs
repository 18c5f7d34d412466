using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

public interface IServerInstance
{
    ServerSettings ServerSettings { get; }
    IArchiveSession GetPersistence();
    void SetNewServerSettings(ServerSettings settings);
    Guid ServerId { get; }
    Int32 ServerPort { get; }
    ServerStates State { get; }
    bool IsRunning { get; }
    String ServerName { get; }
    String Description { get; }
    IncorrectConfigProblem ConfigProblem { get; }
    SubSystemStates SubSystemState { get; }
    ServerProblems Problems  { get; }
    DateTime StartTime { get; }
    void Start();
    bool IsHealthy();
    void Stop();
    ServerStateSaveable GetStateSaveable(ServerStateAccess access);
    void Restart();

    /// <summary>
    /// ServerLock, ServerCache and ServerContext are typed as object, so callers must cast them to
    /// use them.
    /// </summary>
    object ServerLock { get; }
    object ServerCache { get; }
    object ServerContext { get; set; }

    /// <summary>
    /// LicenseParameters and UsedLicenses share the LicParams type and are both settable.
    /// </summary>
    LicParams LicenseParameters { get; set; }
    LicParams UsedLicenses { get; set; }
    List<DriveHardwareSmartInfo> DriveSmartInfos { get; set; }
    bool IsReplicationServer { get; }
    ReplicationInfo GetReplicationInfo();
    bool IsMaster { get; set; }
   IConfigConsumer GetOptions();

    object ServerData { get; }
    byte[] ConfigBlob { get; set; }
    object ServerSnapshot { get; }
    void DistributeCoreEvent(CoreEvent coreEvent);
    IRealTimeSystemEventsChannel ServerRealTimeSystemEventsChannel { get; }
    RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId);
    /// <summary>
    /// Overload that also takes an Int32 num on top of the channel id.
    /// </summary>
    RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId, Int32 num);
    IEnumerable<RealTimeCameraChannel> GetServerRealtimeCameraChannels();
    Boolean HasChannel(Guid channelId);
}
