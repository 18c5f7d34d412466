/*
 * Declares service contracts and small value types shared across the program, covering lookup,
 * authentication and sessions, request processing, push notifications, recording control,
 * cross-camera tracking, diagnostics reporting, video frames and archive queries. Apart from two
 * plain data structs and three delegate types, everything here is an interface that fixes
 * signatures only. Many contracts extend IService, which lets IServiceResolver fetch them by type.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Gardalor;
using Gardalor.ActiveDirectory;
using Gardalor.SelfDiagnostics.Issues;
using System.Collections.Generic;
using Gardalor.ClientServer.RemoteClientControl;
using Gardalor.Config;
using Gardalor.SelfDiagnostics;

public interface ILoginService : IService
{
    /// <summary>
    /// The result has the same type as the factory argument, so login may hand back either the
    /// given factory or a different one.
    /// </summary>
    IFramesReceiverFactory Login(IRecordSource source, IFramesReceiverFactory factory);
    ISessionToken GetSessionToken(AuthInfo authInfo, String name);
}


/// <summary>
/// Offers one accessor per service, and callers work with each method's declared return interface.
/// FindDirectoryUser is the only member that takes an argument.
/// </summary>
public interface IServiceHub : IService
{
    IDisplayItem GetConnectionService();
    IItemSourceProvider GetRecordingService();
    IPlaybackService GetPlaybackService();
    IFrameStoreProvider GetNotificationService();
    IDispatcherScheduler GetLicenseService();
    IMessageSink GetSecurityService();
    IDirectoryUserProvider FindDirectoryUser(ActiveDirectoryUser user);
    INetworkConfigurator GetNetworkConfigurator();
    IStreamReader GetStreamReader();
    IStorageService GetStorageService();
    IPermissionChecker GetPermissionChecker();
    IDeviceInfoSource GetMessengerService();
    IServiceManager GetClientService();
    IProcessLauncher GetViewerService();
    IDriveProvider GetMobilePushService();
    IBufferManagerFactory GetTimeService();
    IActivationControl GetActivationControl();
    IGridService GetGridService();
    IVersionInfo GetFrameService();
    IProductInfo GetAnalysisService();
    IBitmapFactory GetConfigService();
}
public interface IRequestProcessor : IDisposable
{
    void ProcessRequest(IServerConfig request);
    /// <summary>
    /// Returns an Exception value, so a problem with a request can be reported as data and
    /// inspected before ProcessRequest is called.
    /// </summary>
    System.Exception ValidateRequest(IServerConfig request);
    void SetParameters(ProcessorParameters parameters);
    void SetAntiFlooder(IStringValueStore antiFlooder);
    String ProcessorName { get; }
    /// <summary>
    /// The logger is settable, so the owner can assign it after construction.
    /// </summary>
    IMcLogger Logger { get; set; }
}

public interface IConfigurationService : IService
{
    IPlanScheduler GetSystemConfig();
    IFrameDataSink GetUserConfig();
    IMapProjector GetMapProjector();
    IDisplayConfig GetDisplayConfig();
    ISearchIndexBuilder GetStorageConfig();
    ISimilarObjectFinder GetNetworkConfig();
}
public interface IAuthenticator : IDisposable
{
    /// <summary>
    /// Uses the try pattern: the Boolean reports the outcome and credentials is the out result,
    /// which C# requires the implementation to assign on every normal return path, failure
    /// included.
    /// </summary>
    Boolean Authenticate(IAuthorizer authorizationChecker, IIssueNotifier issueNotifier, AuthorizationParams authorizationParams, out IUserCredentials credentials);
}

/// <summary>
/// This is a mutable value type, so assignment and argument passing copy X and Y, and changing a
/// copy leaves the original untouched.
/// </summary>
public struct Point2D
{
    public Double X;
    public Double Y;
}

public interface IMobilePushService : IService
{
    void SendMessage(Gardalor.MobilePush.MobilePushRunnableMessage message);
    /// <summary>
    /// This overload takes a whole batch of messages as one list instead of a single message.
    /// </summary>
    void SendMessage(List<Gardalor.MobilePush.MobilePushRunnableMessage> messages);
    /// <summary>
    /// Each subscription call returns a Boolean result for the given device.
    /// </summary>
    Boolean SubscribeDevice(Gardalor.MobilePush.MobilePushDeviceInfo device);
    Boolean UnsubscribeDevice(Gardalor.MobilePush.MobilePushDeviceInfo device);
    Boolean IsDeviceSubscribed(Gardalor.MobilePush.MobilePushDeviceInfo device);
    void StopSendingNotifications();
}



public interface IRecordingController
{
    /// <summary>
    /// Start and stop take the same initiator, force flag and timeout arguments, so calls can be
    /// paired symmetrically.
    /// </summary>
    void StartRecording(RecordInitiatorTypes initiator, Boolean force, Int32 timeout);
    void StopRecording(RecordInitiatorTypes initiator, Boolean force, Int32 timeout);
    void SetQualityLevel(Int32 level);
    void ResetRecording();
}


public interface ITypeMapper
{
    IUserCredentials MapType(IUserCredentials source);
}
public interface ICrossCameraTracker
{
    /// <summary>
    /// WindowStart and WindowEnd form a settable time window held on the tracker.
    /// </summary>
    DateTime WindowStart { get; set; }
    DateTime WindowEnd { get; set; }
    /// <summary>
    /// TryFindTrack returns only a Boolean, and object values are exposed through CurrentTarget and
    /// the ObjectDetected event.
    /// </summary>
    Boolean TryFindTrack(Gardalor.Analysis.CrossCameraTracking.CrossCameraTrackingStepSearchDirection direction, List<IFramePart> parts, List<Guid> channelIds);
    Boolean IsTracking { get; }
    Boolean IsFinished { get; }
    IFramePart CurrentTarget { get; }
    event Action<IFramePart> ObjectDetected;
    event ArchiveModeHandler ArchiveModeChanged;
    /// <summary>
    /// The list to search is passed in explicitly, so the result is a position in that list.
    /// </summary>
    Int32 IndexOfObject(IList<IFramePart> parts, IFramePart part);
    IMeasurementHolder GetTrackHistory(IFramePart part);
    List<Guid> GetChannelIds();
    void Reset();
}


public interface IServerInfoReceiver : IService
{
    /// <summary>
    /// Returns a Task, so callers await the server info instead of blocking.
    /// </summary>
    System.Threading.Tasks.Task<Gardalor.ClientServer.ServerInfoEx> ReceiveServerInfoExAsync();
}


public interface IServiceResolver
{
    /// <summary>
    /// GetServices yields every matching service as a sequence, while GetService yields a single
    /// one. Both accept only IService types.
    /// </summary>
    IEnumerable<T> GetServices<T>() where T : IService;
    T GetService<T>() where T : IService;
}

/// <summary>
/// The handler receives the whole batch of issues as one list per call.
/// </summary>
public delegate void SelfDiagnosticsIssuesHandler(List<Gardalor.SelfDiagnostics.SelfDiagnosticsIssue> issues);
public interface IHandlerRegistry
{
    /// <summary>
    /// Activation and registration are separate calls, and both accept only IHandler types.
    /// </summary>
    void ActivateHandler<T>() where T : IHandler;
    void RegisterHandler<T>(HandlerRegistration registration) where T : IHandler;
}

public interface IServerConnection
{
    /// <summary>
    /// The caller picks the reply type T, while SendCommand returns nothing.
    /// </summary>
    T SendRequest<T>(Gardalor.ClientServer.ServerRequest request);
    void SendCommand(Gardalor.ClientServer.CommandRequest command);
}

public interface IArchiveLoader
{
    void LoadArchive();
    void UnloadAchive();
}
public interface IDecodedFrameSource : IDisposable
{
    event Action<Gardalor.DecodingSystem.DecodedFrameStatus, IFrameMetadata> FrameDecoded;
}
public interface ISessionService : IService
{
    ICrossCameraTracker2 OpenSession(AuthInfo authInfo);
    IRecordStore GetCurrentSession();
    IGroupedChannels GetSessionState();
}

/// <summary>
/// Combines the reporting and listener methods of IIssueReporter with ClearIssue, keyed by
/// IssueCode, and with IDisposable for release.
/// </summary>
public interface ISelfDiagnosticsReporter : IService, IDisposable, IIssueReporter
{
    void ClearIssue(IssueCode code);
}

public interface IFeatureFlags : IService
{
    Boolean IsRecordingEnabled { get; }
    Boolean IsPlaybackEnabled { get; }
    Boolean IsMotionEnabled { get; }
    Boolean IsAnalyticsEnabled { get; }
    Boolean IsExportEnabled { get; }
}

/// <summary>
/// Both results are out parameters, so every handler must assign link and operationStatus before
/// returning normally.
/// </summary>
public delegate void FramePartLinkHandler(Guid reqId, out Gardalor.Archiving.FramePartLink link, out Gardalor.Archiving.ArchiveFramePartResultStatus operationStatus);

/// <summary>
/// Every member is a getter except CloneFrame, which returns another IVideoFrame.
/// </summary>
public interface IVideoFrame : IDisposable, IReferencedData, IFrameMetadata
{
    Int32 OffsetX { get; }
    Int32 OffsetY { get; }
    Int32 Width { get; }
    Int32 Height { get; }
    Int32 BitsPerPixel { get; }
    DateTime Timestamp2 { get; }
    McPixelFormats Format { get; }
    Boolean IsKeyFrame2 { get; }
    Double FrameRate { get; }
    Double Scale { get; }
    Int32 DpiX { get; }
    Int32 DpiY { get; }
    IVideoFrame CloneFrame();
    VideoRequiredTypes RequiredTypes { get; }
    VideoRequiredTypes OptionalTypes { get; }
}


public interface ICommonConfigProvider
{
    CommonConfig GetCommonConfig(IMessageHandler auth);
}
public interface IPermissionChecker
{
    Boolean HasPermission(Int32 code, string name);
    Boolean CanAccess(Int32 code, string name);
}
public interface INamedService : IService
{
    String ServiceName { get; }
}


/// <summary>
/// Like Point2D this is a copied-by-value struct, with an added Z component.
/// </summary>
public struct Vector3D
{
    public Double X;
    public Double Y;
    public Double Z;
}


public interface IMapProjector
{
    AnalysisResult Project(IAbstractIndex index, Double scale);
}

public interface IPollingTimer
{
    /// <summary>
    /// IsEnabled and Interval are settable on their own, apart from the Start and Stop calls.
    /// </summary>
    Boolean IsEnabled { get; set; }
    TimeSpan Interval { get; set; }
    void Start();
    void Stop();
}
public interface IArchiveIntervalProvider : IService
{
    /// <summary>
    /// Takes a list of channels and a from-to range, and returns the intervals asynchronously as a
    /// list.
    /// </summary>
    System.Threading.Tasks.Task<List<Gardalor.Archiving.ArchiveDateTimeInterval>> GetArchiveIntervals(List<Guid> channelIds, DateTime from, DateTime to);
}

public interface IModuleInfo : IService
{
    String Name { get; }
    String Version { get; }
    String BuildDate { get; }
    Int32 BuildNumber { get; }
}

/// <summary>
/// Scores an object index against a pattern index as a Double. log is a list owned by the caller
/// that the metric may append to, and compareColors is supplied by the caller, so the colour
/// comparison can be swapped without changing the metric.
/// </summary>
public delegate Double ObjectSimilarityMetric(Gardalor.Analysis.VideoObjectIndex objIx1, Gardalor.Analysis.VideoObjectIndex patternIx2, List<String> log, Func<Byte, Byte, Byte, Byte, Byte, Byte, Gardalor.Analysis.ColorCluster, Gardalor.Analysis.ColorCluster, Double> compareColors);
public interface IIssueReporter : IService
{
    /// <summary>
    /// The generic constraints limit notices to IIssueNotifier types and listeners to
    /// IRunnableResource types.
    /// </summary>
    void PublishNotice<T>(T notice) where T : IIssueNotifier;
    void AddListener<T>(T listener) where T : IRunnableResource;
    void ReportIssue(IssueCode code, String message, IssueStatus status);
}

public interface IFramePartIndexer
{
    /// <summary>
    /// Returns the Int32 position of link within links.
    /// </summary>
    Int32 FindPartIndex(Gardalor.Archiving.FramePartLink link, List<Gardalor.Archiving.FramePartLink> links);
}
