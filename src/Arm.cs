/*
 * Declares the contracts that tie parts of a video system together: frame transformation, access
 * checks, archive reading and search, replication sessions, plugin licensing, request handling,
 * drive management, bot users and service lookup. It also declares callback delegates for
 * diagnostics issues and frame-part results, and one shared constant. No logic runs here; the
 * types connect only through their signatures. Many of the interfaces extend Gardalor.IService,
 * which is the constraint IServiceLocator puts on what it can return. The BotResult alias shortens
 * the task result types in IBotUserService.
 */
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

using System;
using System.Collections.Generic;
using System.Net;
using BotResult = BotResponseBase;

/// <summary>
/// The input is a pooled frame and the result is a separate IMutableVideoFrame type, so the
/// signature alone does not let a transformer hand back its input unchanged.
/// </summary>
public interface IFrameTransformer
{
    IMutableVideoFrame TryTransformFrame(IPooledFrame sharedMemoryVideoFrame);
    void ClearTransformers();
    
}
public static class ProtocolConstants
{
    /// <summary>
    /// A const is copied into each referencing assembly at compile time, so changing this value
    /// only takes effect in callers after they are rebuilt.
    /// </summary>
    public const int DefaultLimit = 12;
    
}
public interface IAccessController
{
    void ApplyPolicy(FrameMessage p0);
    bool CheckAccess(System.Guid p0, int p1);
    
}
public interface IAsyncRequestClient
{
    /// <summary>
    /// The cancellation token is the only way a caller can abandon a request that is still in
    /// flight.
    /// </summary>
    System.Threading.Tasks.Task<AccessToken>
     SendRequestAsync(AsyncRequest p0, System.Threading.CancellationToken p1);
    
}
/// <summary>
/// Single-issue callback; IssuesReportedHandler further down delivers a whole list at once.
/// </summary>
public delegate void IssueReportedHandler(DiagnosticsIssue issue);
public interface IReplicationSynchronizerFactory
{
    /// <summary>
    /// Both factory methods return the same session type; the external variant also takes an
    /// archive type and a scheduler.
    /// </summary>
    IArchiveChannelSession
     CreateReplicationArchiveSynchronizer(System.Guid channelId, IRawFrameWriter frameWriter);
    IArchiveChannelSession
     CreateExternalReplicationArchiveSynchronizer(System.Guid chanelId, IRawFrameWriter archiveFramesWriterStream, Gardalor.NewArchive.ArchiveTypes archiveType, Gardalor.Config.ReplicationSheduler replicationSheduler);
    
}
public interface IPluginLicenseRegistry : Gardalor.IService
{
    void RegisterController(System.Guid p0, Gardalor.PluginsLicensing.IPluginLicenseController p1);
    /// <summary>
    /// Returns the concrete Dictionary type keyed by Guid, the same key type that
    /// RegisterController and TryGetController take.
    /// </summary>
    System.Collections.Generic.Dictionary<System.Guid, Gardalor.PluginsLicensing.IPluginLicenseController> GetControllers();
    /// <summary>
    /// As an out parameter, the controller must be assigned on every path, including when the
    /// lookup returns false.
    /// </summary>
    bool TryGetController(System.Guid p0, out Gardalor.PluginsLicensing.IPluginLicenseController p1);
    
}
public interface IRequestHandler : System.IDisposable
{
    string HandlerName { get; }
    Gardalor.IMcLogger Logger { get; set; }
    void ProcessRequest(IRequest request);
    /// <summary>
    /// Validation reports its outcome as a returned Exception object, so the caller decides whether
    /// to throw it, log it or ignore it.
    /// </summary>
    System.Exception ValidateRequest(IRequest request);
    void SetParameters(IUserHolder parameters);
    void SetAntiFlooder(IStringSettingsStore antiFlooder);
    
}
public interface IInitializable
{
    void Initialize();
    void Shutdown();
    
}
public interface IHandlerRegistrar
{
    void RegisterHandler(HandlerDescriptor p0);
    
}
public interface ICertificateProvider : Gardalor.IService
{
    System.Security.Cryptography.X509Certificates.X509Certificate2 GetCertificate();
    
}
/// <summary>
/// The delegate returns void, so the link and status come back only through the out parameters,
/// which any bound method must assign before returning.
/// </summary>
public delegate void FramePartResultHandler(System.Guid reqId, out Gardalor.Archiving.FramePartLink link, out Gardalor.Archiving.ArchiveFramePartResultStatus operationStatus);
public interface IFrameImage : System.IDisposable, Gardalor.IReferencedData, IVideoFrame, IFrameMetadata
{
    /// <summary>
    /// Bitmap implements IDisposable, so each returned bitmap is another disposable object
    /// alongside the frame itself.
    /// </summary>
    System.Drawing.Bitmap ToBitmap();
    Gardalor.ImageData ToImageData();
    IFrameImage Clone3();
    byte[] RawBytes { get; }
    
}
public interface IRecordingScheduler
{
    bool IsRecordingScheduled(System.DateTime utcTime, Gardalor.Config.SelectedStatus status);
    object ResolveEntry(int p0, System.Guid p1, object p2);
    
}
public interface IRealTimeChannelService2 : Gardalor.IService, ILoggerService
{
    void ExecuteChannelCommand(Gardalor.RealTimeFrameProviding.ChannelCommand channelCommand);
    Gardalor.RealTimeFrameProviding.RealTimeCameraChannel GetRealTimeCameraChannel(System.Guid channelId);
    
}
public interface IArchiveFrameWriter
{
    /// <summary>
    /// Lets a caller check for queued work separately from the bool success result of
    /// WriteFramesToArchive.
    /// </summary>
    bool HasPendingWrites();
    bool WriteFramesToArchive(Gardalor.RealTimeFrameProviding.RawFrameWrapper[] frames);
    
}
public interface ICommandChannel : Gardalor.IService, System.IDisposable
{
    /// <summary>
    /// ICommandChannel is IDisposable, so each clone is a separate object that needs its own
    /// disposal.
    /// </summary>
    ICommandChannel Clone();
    /// <summary>
    /// The constraint restricts T to IRequest types, so a value type argument would be boxed when
    /// used through the interface.
    /// </summary>
    IRequestHandler CreateRequestHandler<T>(T request) where T : IRequest;
    IActionCommand OpenChannel(string name);
    ICommandProcessor
     SendCommand(Gardalor.ClientServer.WebSockets.CommandType p0, IAuthenticatedSession p1);
    
}
public interface IRefreshable : Gardalor.IService
{
    void Refresh();
    
}
public interface IArchiveReader2 : IStatusTimestamp
{
    IArchiveFrameReader ReaderState { get; }
    ArchiveCatalog GetArchiveInfo();
    bool HasArchiveAt(System.Guid channelId, System.DateTime time);
    Gardalor.NewArchive.IMediaReader<ArchiveMediaKey> GetMediaReader(ArchiveMediaKey p0);
    FrameData
     ReadFrame(FrameQuery p0, ArchiveMediaKey p1);
    /// <summary>
    /// The int result and the out list are separate channels. An implementation must assign links on
    /// every path, including when nothing is found.
    /// </summary>
    int SearchFrameParts(System.Collections.Generic.List<System.Guid> channelIds, Gardalor.Archiving.InteractiveSearch.InteractiveSearchParams searchParams, Gardalor.NewArchive.ArchiveTypes archiveType, out System.Collections.Generic.List<Gardalor.Archiving.FramePartLink> links);
    /// <summary>
    /// Same parameters as SearchFrameParts; as an out parameter, links must be assigned on every
    /// return path.
    /// </summary>
    int SearchFrameLinks(System.Collections.Generic.List<System.Guid> channelIds, Gardalor.Archiving.InteractiveSearch.InteractiveSearchParams searchParams, Gardalor.NewArchive.ArchiveTypes archiveType, out System.Collections.Generic.List<Gardalor.Archiving.FramePartLink> links);
    /// <summary>
    /// The link comes back only through link, which must be assigned even when no part matches.
    /// </summary>
    int FindFramePart(System.Guid channelId, System.Guid sourceId, System.DateTime time, bool forward, bool exact, Gardalor.NewArchive.ArchiveTypes archiveType, out Gardalor.Archiving.FramePartLink link);
    /// <summary>
    /// Nullable, so the absence of any frame can be reported as null rather than as a sentinel
    /// date.
    /// </summary>
    System.Nullable<System.DateTime> GetOldestFrameTime();
    long GetTotalSize();
    /// <summary>
    /// The info arrives through status, and the bool result tells whether it was obtained.
    /// </summary>
    bool TryGetServerInfo(bool isWorkingStatusPrimary, Gardalor.Archiving.ArchiveChannelType channelType, out Gardalor.Archiving.ArchiveServerInfo status);
    long GetUsedSpace();
    long GetFreeSpace();
    long GetFrameCount();
    /// <summary>
    /// Like the search methods, the count and the event list come back on separate channels.
    /// </summary>
    int FindUnifiedLogEvents(Gardalor.Archiving.FindUnifiedLogEventsOptions options, out System.Collections.Generic.List<Gardalor.RealTimeFrameProviding.IArchiveEventWithInitiator> events);
    int FindSpecialEvents(Gardalor.Archiving.FindSpecialEventsOptions options, out System.Collections.Generic.List<Gardalor.RealTimeFrameProviding.IArchiveEvent> events);
    /// <summary>
    /// These three properties are three-state: null stays distinct from false, so an unknown state
    /// is not read as a negative answer.
    /// </summary>
    System.Nullable<bool> IsRecording { get; }
    System.Nullable<bool> IsAvailable { get; }
    System.Nullable<bool> IsSynced { get; }
    Gardalor.NewArchive.ArchiveTypes GetArchiveType();
    ChannelInfoData ChannelInfo { get; }
    
}
public interface IMessageReceiver
{
    void ReceiveMessage(IRecordingEventSink p0);
    
}
public interface IIssueReporter : Gardalor.IService, System.IDisposable, IDiagnosticsHub
{
    void ReportIssue(Gardalor.SelfDiagnostics.Issues.IssueCode p0);
    
}
public interface IPayloadWriter : System.IDisposable
{
    double GetLatency();
    /// <summary>
    /// Optional parameter defaults are bound at the call site from the declared type, so calls made
    /// through this interface get false whatever default an implementing class declares.
    /// </summary>
    bool Write(byte[] payload, int offset, int count, bool copyBytesBeforeSend = false);
    bool Write(Gardalor.ReusableArray<byte> payload);
    
}
public interface ICounter
{
    int GetCount();
    void SetCount(int count);
    
}
public interface IChannelInfoProvider : Gardalor.IService
{
    IPlanScheduler GetChannelSettings();
    IMotionObjectAnalyzer GetChannelStatus();
    IMotionIndexBuilder GetFrameSource();
    
}
/// <summary>
/// Both counters are long, which leaves room for byte totals beyond the int range.
/// </summary>
public interface IByteCounters
{
    long BytesSent { get; }
    long BytesReceived { get; }
    
}
/// <summary>
/// List form of IssueReportedHandler, for delivering several issues in one call.
/// </summary>
public delegate void IssuesReportedHandler(System.Collections.Generic.List<Gardalor.SelfDiagnostics.SelfDiagnosticsIssue> issues);
public interface IDriveManager
{
    System.IO.DriveInfo GetDriveInfo(string path);
    System.IO.DriveInfo GetSystemDrive();
    System.Collections.Generic.IEnumerable<System.IO.DriveInfo> GetDrives();
    void RefreshDrives();
    string GetNetworkPath(string p0);
    bool ShareOneNetworkFolder(Gardalor.Config.NetworkDriveSettings ds, bool isServerRunNotAsSystem);
    bool DetachNetworkDrive(Gardalor.Config.NetworkDriveSettings networkDriveSettings);
    void RemoveDriveMapping(string p0);
    
}
public interface IArchiveLoader
{
    void LoadArchive();
    void UnloadAchive();
    
}
public interface IMatchable
{
    bool Matches(IMatchable p0);
    
}
public interface IVersionInfo2
{
    int GetMajorVersion();
    int GetMinorVersion();
    string GetVersionName();
    
}
/// <summary>
/// Async members return wrapped service responses, while GetCachedBotUsers and ClearCache work
/// synchronously on locally held users.
/// </summary>
public interface IBotUserService : Gardalor.IService
{
    System.Threading.Tasks.Task<Gardalor.MessengerBotIntegration.Responses.BotServiceResponse<System.Collections.Generic.ICollection<Gardalor.Config.BotUser>>>
     GetBotUsersAsync();
    System.Collections.Generic.ICollection<Gardalor.Config.BotUser> GetCachedBotUsers();
    /// <summary>
    /// BotResult is the alias for BotResponseBase from the using directive above.
    /// </summary>
    System.Threading.Tasks.Task<BotResult>
     SyncBotUsersAsync();
    System.Threading.Tasks.Task<Gardalor.MessengerBotIntegration.Responses.BotServiceResponse<Gardalor.Config.BotUser>>
     GetBotUserAsync(string email);
    System.Threading.Tasks.Task<BotResult> RegisterUserAsync(Gardalor.Config.BotUser botUser);
    System.Threading.Tasks.Task<BotResult> UpdateUserAsync(Gardalor.Config.BotUser botUser);
    System.Threading.Tasks.Task<BotResult> DeleteUserAsync(Gardalor.Config.BotUser botUser);
    void ClearCache();
}
public interface IPluginFactory : Gardalor.IService
{
    ICrossCameraTrackingService
     CreatePluginClient(Gardalor.AuthInfo authInfo, Gardalor.IPluginClientToolSet toolSet);
    ISnapshotManager GetPluginSettings();
    IGroupMembership GetPluginInfo();
    
}
public interface IArchiveEventsProvider : Gardalor.IService
{
    Gardalor.Archiving.IArchiveEventsReader GetEventsReader();
    
}
public interface IServiceLocator
{
    /// <summary>
    /// The IService constraint means only service types can be requested, and the result is a
    /// sequence rather than a single instance.
    /// </summary>
    System.Collections.Generic.IEnumerable<T> GetAllServices<T>() where T : Gardalor.IService;
    /// <summary>
    /// Shares the IService constraint with GetAllServices, but returns a single instance instead of
    /// a sequence.
    /// </summary>
    T GetService<T>() where T : Gardalor.IService;
    
}
/// <summary>
/// ApplySnapshots takes a list of frame infos, GetSnapshotAt looks up by time, and CreateSnapshot
/// returns a SnapshotSet rather than a single Snapshot.
/// </summary>
public interface ISnapshotManager
{
    void ApplySnapshots(System.Collections.Generic.List<IArchiveFrameInfo> p0);
    Snapshot GetSnapshotAt(System.DateTime p0);
    SnapshotSet CreateSnapshot();
    
}
