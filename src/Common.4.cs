/*
 * Declares only interfaces and delegates for a server process, so the pieces connect only through
 * their signatures. A server instance holds settings, state, licences, hosted services and
 * real-time channels, and hands out an archive server. Requests pass through validation and
 * authorization contracts, and frames flow between decoders, transformers and writers. A service
 * locator and an archive facade return the infrastructure objects. Implementations agree only on
 * these signatures, so changing a member here means changing every implementer and caller
 * together.
 */
using Gardalor;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.Config;
using System;
using System.Collections.Generic;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using ActiveDirectory = Gardalor.ActiveDirectory;
using Analysis = Gardalor.Analysis;
using Archiving = Gardalor.Archiving;
using ClientServer = Gardalor.ClientServer;
using Config = Gardalor.Config;
using ConfigProviding = Gardalor.ConfigProviding;
using NewArchive = Gardalor.NewArchive;
using RealTimeFrameProviding = Gardalor.RealTimeFrameProviding;
using SelfDiagnostics = Gardalor.SelfDiagnostics;

/// <summary>
/// Settings are read through ServerSettings and replaced as a whole through SetNewServerSettings.
/// The lifecycle is Initialize, then TryStart, then Stop. TryStart reports failure as a false
/// result, and State, IsRunning, ConfigProblem and Problems let a caller inspect the outcome
/// afterwards.
/// </summary>
public interface IServerInstance
{
    ServerSettings ServerSettings { get; }

    IArchiveServer GetArchiveServer();

    void SetNewServerSettings(ServerSettings settings);

    Guid ServerId { get; }

    int ServerPort { get; }

    ServerStates State { get; }

    bool IsRunning { get; }

    string ServerName { get; }

    string ServerDescription { get; }

    IncorrectConfigProblem ConfigProblem { get; }

    ClientServer.SubSystemStates SubSystemStates { get; }

    ServerProblems Problems { get; }

    DateTime StartTime { get; }

    void Initialize();

    bool TryStart();

    void Stop();

    /// <summary>
    /// The ServerStateAccess argument lets one call return different views of the same state, so
    /// callers choose the view instead of filtering the result themselves.
    /// </summary>
    ClientServer.ServerStateSaveable GetServerState(
        ServerStateAccess access);

    void RefreshState();

    /// <summary>
    /// Four separate plain object members are exposed for config, state, licence and events. A lock
    /// on one of them does not exclude code that locks another, so data shared between those areas
    /// needs a consistent choice of which object to lock.
    /// </summary>
    object ConfigSyncRoot { get; }

    object StateSyncRoot { get; }

    object Context { get; set; }

    /// <summary>
    /// Returns an untyped object built from a channel id, an index, a request id and
    /// caller-supplied state. The caller must know the concrete type to use the result.
    /// </summary>
    object CreateChannelContext(
        System.Guid channelId,
        int index,
        System.Guid requestId,
        object state);

    Config.LicParams LicenseParameters { get; set; }

    Config.LicParams UsedLicenses { get; set; }

    /// <summary>
    /// The property has a setter, so assigning it replaces the whole list reference rather than
    /// merging entries into the existing list.
    /// </summary>
    List<DriveHardwareSmartInfo> DrivesSmartInfo { get; set; }
    bool IsReplicationServer { get; }

    ClientServer.ReplicationInfo GetReplicationInfo();

    bool IsLocked { get; set; }

    IServerContext GetServerContext();

    object LicenseSyncRoot { get; }

    /// <summary>
    /// The licence bytes are settable next to LicenseParameters and UsedLicenses. LicenseSyncRoot
    /// is the member this interface offers for grouping changes to all three.
    /// </summary>
    byte[] LicenseData { get; set; }

    object EventsSyncRoot { get; }

    List<INamedDisposableService> Services { get; }

    void DistributeCoreEvent(RealTimeFrameProviding.CoreEvent coreEvent);
    RealTimeFrameProviding.IRealTimeSystemEventsChannel ServerRealTimeSystemEventsChannel { get; }
    /// <summary>
    /// There are two overloads: one looks up by channel id alone, and the other adds an int
    /// argument. GetServerRealtimeCameraChannels enumerates the set they draw from.
    /// </summary>
    RealTimeFrameProviding.RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId);
    RealTimeFrameProviding.RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId, int num);
    IEnumerable<RealTimeFrameProviding.RealTimeCameraChannel> GetServerRealtimeCameraChannels();
    bool IsChannelAvailable(Guid channelId);
}

public interface ILogFormatter
{
    IMcLogger Logger { get; }

    string GetFormattedLogStr(string info);
}

/// <summary>
/// Each Validate method returns an Exception as a value instead of throwing it, so the caller
/// decides whether to throw, log or reply with it. The Can methods answer with a plain bool.
/// </summary>
public interface IRequestValidator : IService
{
    Exception ValidateProxyRequest(
        ClientServer.ProxyRequest request,
        IClientData clientData);

    Exception ValidateChannelCommandRequest(
        AuthInfo authInfo,
        RealTimeFrameProviding.ChannelCommand channelCommand,
        IClientData clientData);

    Exception ValidateProxyServerLiveStreamedRequest(
        ClientServer.ProxyServerStreamedRequest request,
        IClientData clientData);

    Exception ValidateDeviceArchiveFramesRequest(
        ClientServer.ProxyDeviceArchiveFramesRequest request,
        IClientData clientData);

    Exception ValidateDeviceArchiveFragmentsRequest(
        ClientServer.ProxyDeviceArchiveFragmentsRequest request,
        IClientData clientData);

    Exception ValidateCommonArchiveRequest(
        ClientServer.ServerRequest request,
        IClientData clientData);

    Exception ValidateInteractiveSearchRequest(
        ClientServer.InteractiveSearchRequest request,
        IClientData clientData);

    Exception ValidateConfigRequest(
        ClientServer.ServerRequest request,
        IClientData clientData);

    Exception ValidateGroupTrackingStartRequest(
        Analysis.CrossCameraTracking.CrossCameraTrackingStartRequest request,
        IClientData clientData);

    Exception ValidateGroupTrackingProcessStepRequest(
        Analysis.CrossCameraTracking.CrossCameraTrackingProcessStepRequest request,
        IClientData clientData);

    bool CanReceiveSound(
        ClientServer.ServerRequest request,
        IClientData clientData);

    /// <summary>
    /// CanGetRtVideo is asked about a single User, while CanGetArchiveVideo is asked about a
    /// UserGroup, so callers must resolve different inputs for live and archive checks.
    /// </summary>
    bool CanGetRtVideo(
        Config.User user,
        Guid channelId,
        IClientData clientData);

    bool CanGetArchiveVideo(
        Config.UserGroup group,
        Guid channelId,
        IClientData clientData);
}


/// <summary>
/// Timestamp is a non-nullable DateTime, so HasTimestamp is the only member here able to signal
/// that no time is present.
/// </summary>
public interface ITimestamped
{
    bool HasTimestamp { get; }

    DateTime Timestamp { get; }
}


public interface IFrameTransformer
{
    /// <summary>
    /// Takes an IBitmapFrame and yields an IVideoFrame. IVideoFrame.Transform accepts this
    /// interface, so a transformer can be applied either directly or through the frame.
    /// </summary>
    IVideoFrame TryTransformFrame(
        IBitmapFrame sharedMemoryVideoFrame);
}

public interface IArchiveReaderProvider
{
    /// <summary>
    /// The readOnly flag lets one provider hand out readers for both inspection and modification.
    /// IArchiveServer.GetMediaReader has no such flag.
    /// </summary>
    NewArchive.IMediaReader<IArchiveRecord> GetMediaReader(
        IArchiveRecord record,
        bool readOnly);

    IArchiveInfo GetArchiveInfo();
}


public interface IConsumerCounter
{
    /// <summary>
    /// Counts are added and removed in batches by an int amount. The signature places no lower
    /// bound on the amount, and it does not say how a removal that exceeds the current total is
    /// handled.
    /// </summary>
    void AddConsumers(int cnt);

    void DelConsumers(int cnt);
}

internal interface IServerInfoFilter
{
    bool IsMatch(
        ClientServer.ServerInfo info);

    string GetDescription(
        ClientServer.ServerInfo info);
}

public interface IPayloadWriter : IDisposable
{
    /// <summary>
    /// Reports buffer occupancy as a double ratio, so callers can throttle before Write starts
    /// returning false.
    /// </summary>
    double GetBufferFillRatio();

    /// <summary>
    /// Only count bytes starting at offset are taken from payload; for example, offset 4 and count
    /// 10 covers indices 4 through 13. The default of copyBytesBeforeSend is compiled into each
    /// call site, so changing it here affects only callers that are rebuilt.
    /// </summary>
    bool Write(
        byte[] payload,
        int offset,
        int count,
        bool copyBytesBeforeSend = false);
}

public interface ICounterSource
{
    int GetCount();

    int GetMaxCount();
}

internal interface IKeyStore
{
    IKeyValueRecord GetRecord(string section, string key);

    bool Contains(string section, string key);

    bool ContainsSection(string section);
}

/// <summary>
/// Combines disposal and reference tracking with the frame contracts. Clone returns another
/// IVideoFrame, and each frame obtained this way is disposable in its own right.
/// </summary>
public interface IVideoFrame :
    IDisposable,
    IReferencedData,
    IVideoFrame2,
    IFrameMetadata
{
    bool IsKeyFrame { get; }

    IVideoFrame Clone();

    bool TryDisplay(
        IFrameDisplay display);

    IVideoFrame Transform(
        IFrameTransformer transformer);
}

public interface IArchiveEventsProvider : IService
{
    Archiving.IArchiveEventsReader GetArchiveEventsReader();
}



public interface IBufferManagerProvider
{
    /// <summary>
    /// The arguments have the same shape as BufferManager.CreateBufferManager: the total pool size
    /// in bytes as a long and the largest single buffer as an int.
    /// </summary>
    BufferManager GetBufferManager(
            long maxBufferPoolSize,
            int maxBufferSize);
}

public interface IFramePartLinkComparer
{
    /// <summary>
    /// Returns an index into the supplied list, so the result is only meaningful against that same
    /// list instance and order.
    /// </summary>
    int IndexOfClosest(
        Archiving.FramePartLink link,
        List<Archiving.FramePartLink> links);
}

public interface IIssueReporter : IService
{
    /// <summary>
    /// The generic constraints let issues and sessions be passed as their concrete types, including
    /// structs, without first converting them to the interface.
    /// </summary>
    void ReportIssue<TIssue>(
        TIssue issue)
        where TIssue : IIssue;

    void AttachSession<TSession>(
        TSession session)
        where TSession : ISessionHandle;

    void SetIssueStatus(
        SelfDiagnostics.Issues.IssueCode code,
        string message,
        SelfDiagnostics.Issues.IssueStatus status);
}

public interface IFrameData :
    IDisposable,
    IReferencedData,
    IFrameMetadata
{
    int Width { get; }

    int Height { get; }

    byte[] GetData();

    byte[] GetHeader();

    RealTimeFrameProviding.FrameId Id { get; }

    ImageData GetImageData();

    VideoRequiredTypes ProcessingRequirements { get; }
}

/// <summary>
/// The search and lookup methods return their results through out parameters and also return an
/// int. IsArchiveAvailable, IsArchiveWritable and IsArchiveHealthy are nullable, so each has a
/// third state besides true and false.
/// </summary>
public interface IArchiveServer :
    ITimestamped
{
    IArchiveFrameLoader FrameLoader { get; }

    IArchiveInfo GetArchiveInfo();

    bool HasData(
        Guid channelId,
        DateTime time);

    NewArchive.IMediaReader<IArchiveRecord> GetMediaReader(
        IArchiveRecord record);

    IMediaSource2 GetMediaSource(
        IArchiveQuery query,
        IArchiveRecord record);

    int SearchInteractive(
        List<Guid> channelIds,
        Archiving.InteractiveSearch.InteractiveSearchParams searchParams,
        NewArchive.ArchiveTypes archiveType,
        out List<Archiving.FramePartLink> links);

    int SearchInteractiveIndexed(
        List<Guid> channelIds,
        Archiving.InteractiveSearch.InteractiveSearchParams searchParams,
        NewArchive.ArchiveTypes archiveType,
        out List<Archiving.FramePartLink> links);

    int FindFramePart(
        Guid channelId,
        Guid streamId,
        DateTime time,
        bool forward,
        bool keyFrameOnly,
        NewArchive.ArchiveTypes archiveType,
        out Archiving.FramePartLink link);

    /// <summary>
    /// Nullable, so an archive may report no oldest record time at all.
    /// </summary>
    DateTime? GetOldestRecordTime();

    long GetStorageSize();

    bool TryGetServerInfo(
        bool refresh,
        Archiving.ArchiveChannelType channelType,
        out Archiving.ArchiveServerInfo info);

    long GetUsedSpace();

    long GetFreeSpace();

    long GetTotalSpace();

    int FindUnifiedLogEvents(
        Archiving.FindUnifiedLogEventsOptions options,
        out List<RealTimeFrameProviding.IArchiveEventWithInitiator> events);

    int FindSpecialEvents(
        Archiving.FindSpecialEventsOptions options,
        out List<RealTimeFrameProviding.IArchiveEvent> events);

    bool? IsArchiveAvailable { get; }

    bool? IsArchiveWritable { get; }

    bool? IsArchiveHealthy { get; }

    NewArchive.ArchiveTypes GetArchiveType();

    IArchiveOptions Options { get; }
}

public interface IGuidEventSource
{
    event Action<Guid> ItemChanged;
}

public interface IChannelRegistry
{
    void Register(
        IFrameChunk chunk);

    bool Contains(
        Guid channelId,
        int streamNumber);
}


public interface IConfigProvider
{
    IValueRange GetValueRange();
}


/// <summary>
/// Both parameters are out, so any handler must assign the link and the status on every return
/// path, as C# requires.
/// </summary>
public delegate void FramePartResultHandler(
    Guid reqId,
    out Archiving.FramePartLink link,
    out Archiving.ArchiveFramePartResultStatus operationStatus);

public interface INamedService : IService
{
    string Name { get; }

}

public interface IVideowallConfigProvider : IDisposable
{
    event Action<ClientServer.Videowall.VideowallConfig>
        ConfigChanged;

    ClientServer.Videowall.VideowallConfig GetConfig();

    ClientServer.Videowall.VideowallConfig GetDefaultConfig();

    void SetConfig(
        ClientServer.Videowall.VideowallConfig config);
}

public interface IAuthorizationProvider : IService
{
    ICrossCameraSearchService GetCrossCameraSearchService(
        AuthInfo authInfo);

    ITrackRegistryProvider GetTrackRegistryProvider();

    IChannelGroupMap GetChannelGroupMap();
}

public interface IServerInfoReceiver : IService
{
    Task<ClientServer.ServerInfoEx> ReceiveServerInfoExAsync();
}

public interface IArchiveLoader
{
    void LoadArchive();
    void UnloadAchive();
}


public delegate void CoreEventHandler(
    IChannelStateHolder coreEventModel);

public interface IGenericHandler
{
    /// <summary>
    /// The payload type is selected only by the type argument, with no runtime parameter. Register
    /// and Handle are therefore tied together by the same TPayload.
    /// </summary>
    void Register<TPayload>()
        where TPayload : IGenericPayload;

    void Handle<TPayload>(
        IHandlerContext context)
        where TPayload : IGenericPayload;
}

public interface IVersionProvider
{
    Version GetVersion();

    Version GetFileVersion();

    string GetProductName();
}

public interface INamedDisposableService
    : IService,
    IDisposable
{
    void Initialize();

    string Name { get; }
}

public interface IFrameWriter2
{
    bool TryWriteAsync(RealTimeFrameProviding.RawFrameWrapper frame);

    /// <summary>
    /// The overload with the out parameter also reports a byte count, which C# obliges the
    /// implementation to assign even when the write fails.
    /// </summary>
    bool TryWriteAsync(RealTimeFrameProviding.RawFrameWrapper frame, out int bytesForWriting);
}

public interface IBitmapFactory
{
    /// <summary>
    /// Stride is the number of bytes per row in the sense System.Drawing uses. For example, a
    /// 640-pixel row of 3-byte pixels needs a stride of at least 1920.
    /// </summary>
    System.Drawing.Bitmap CreateBitmap(int width, int height, byte[] data, int stride);
}


public interface IFrameDecoder : IDisposable
{
    /// <summary>
    /// popData defaults to true, and that default is fixed at each call site when the caller is
    /// compiled.
    /// </summary>
    IFrameImage DecodeVideoFrame(
        RealTimeFrameProviding.FrameRef fr,
        bool popData = true);

    IAudioStream
        DecodeSoundFrame(
            RealTimeFrameProviding.FrameRef fr);
}

public interface IRequestHandlerService : IService
{
    /// <summary>
    /// The generic constraint keeps the concrete connection type visible to the implementation
    /// without boxing a struct argument.
    /// </summary>
    IRequestProcessor CreateRequestProcessor<TConnection>(
        TConnection connectionInfo)
        where TConnection : IServerConnectionInfo;

    IServerCommand GetCommand(
        string name);
}

public delegate void ResultCallback(
    IRequestResult result);

/// <summary>
/// Every member is a parameterless getter except GetDirectoryUserProvider, which needs the
/// directory user that the provider is created for.
/// </summary>
public interface IServiceLocator : IService
{
    IWorkerFactory GetWorkerFactory();

    IDataSourceProvider GetDataSourceProvider();

    IEventRecorder GetEventRecorder();

    IResourceProvider2 GetResourceProvider2();

    IDispatcherScheduler GetDispatcherScheduler();

    IStringLogger GetStringLogger();

    IDirectoryUserProvider GetDirectoryUserProvider(
        ActiveDirectory.ActiveDirectoryUser user);

    IHostEnvironment GetHostEnvironment();

    IStreamDecoder GetStreamDecoder();

    IDriveMonitor GetDriveMonitor();

    IAccessChecker GetAccessChecker();

    IResourceProvider GetResourceProvider();

    IServiceController GetServiceController();

    IProcessLauncher GetProcessLauncher();

    IDriveProvider GetDriveProvider();

    IBufferManagerProvider GetBufferManagerProvider();

    ILifecycle GetLifecycle();

    IValueSink GetValueSink();

    IVersionProvider GetVersionProvider();

    IVersionInfo GetVersionInfo();

    IBitmapFactory GetBitmapFactory();
}


public interface ISearchIndexer
{
    /// <summary>
    /// sources is passed by ref, so an implementation may replace the caller's list reference
    /// entirely, not just add or remove items.
    /// </summary>
    void Index(
        List<IndexatorPattern> patterns,
        ref List<IMediaSource> sources);
}

public interface IArchiveFacade : IService
{
    IPlanScheduler GetPlanScheduler();

    IMotionMapWriter GetMotionMapWriter();

    ITransformer GetTransformer();

    IFrameComparer GetFrameComparer();

    ISearchIndexer GetSearchIndexer();

    ISimilarObjectSearcher GetSimilarObjectSearcher();
}

