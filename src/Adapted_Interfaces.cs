/// <summary>
/// Declares the contracts, one delegate, one struct and two static classes that the rest of the
/// program codes against. The contracts cover frame and image access, event subscription and
/// distribution, archive reading and writing, request processing, access checks, authorization and
/// bot user management. Only the constants here hold values; every other type is a signature that
/// implementations must fill in. Many service contracts derive from Gardalor.IService, which is
/// what lets IServiceLocator2 return them through its IService-constrained generic methods. The
/// frame contracts stack on one another: IImageFrame extends IVideoFrame2, which extends
/// IFrameInfo, so every level is disposable and IReferencedData.
/// </summary>
public interface IFrameHandler {
    void HandleFrame(IMessageHandler handler);
}
public interface IBitmapFactory {
    System.Drawing.Bitmap CreateBitmap(System.Int32 width, System.Int32 height, System.Byte[] data, System.Int32 stride);
}
public interface ISystemEventBus {
    /// <summary>
    /// The overload with a Type parameter ties the subscription to an event type, while the other
    /// overload takes no type. UnsubscribeSystemEvent takes only the subscriber Guid, so a caller
    /// must keep the same Guid it subscribed with.
    /// </summary>
    void SubscribeSystemEvent(System.Guid subscriberId, System.Type systemEventType, Gardalor.RealTimeFrameProviding.NewChannelEventEventHandler handler);
    void SubscribeSystemEvent(System.Guid subscriberId, Gardalor.RealTimeFrameProviding.NewChannelEventEventHandler handler);
    void UnsubscribeSystemEvent(System.Guid subscriberId);
    void GenerateCoreEventOnServer(Gardalor.RealTimeFrameProviding.CoreEvent coreEvent);
}
public interface IAsyncProcessor {
    System.Threading.Tasks.Task<ProcessResult> ProcessAsync(AsyncRequest request, System.Threading.CancellationToken cancellationToken);
}
public interface IReportProvider : Gardalor.IService {
    /// <summary>
    /// Both methods constrain T to IReport, but CreateReport also takes a runtime Type, and the
    /// signature does not tie that Type to T.
    /// </summary>
    System.Collections.Generic.IEnumerable<T> GetReports<T>() where T : Gardalor.GUI.Reports.IReport;
    T CreateReport<T>(System.Type reportType) where T : Gardalor.GUI.Reports.IReport;
}
public interface IAccessChecker {
    bool CanAccess(System.Int32 userId, System.String resource);
    bool CanModify(System.Int32 userId, System.String resource);
}
public interface IRequestProcessor : System.IDisposable {
    System.String RequestName { get; }
    Gardalor.IMcLogger Logger { get; set; }
    void ProcessRequest(IRequestContext request);
    /// <summary>
    /// Returns an Exception as a plain value instead of throwing it, which leaves the caller to
    /// decide whether to throw, log or ignore it.
    /// </summary>
    System.Exception ValidateRequest(IRequestContext request);
    void SetParameters(IUserContext parameters);
    void SetAntiFlooder(ICredentialStore antiFlooder);
}
/// <summary>
/// Every member is const, so its value is copied into each calling assembly at compile time, and a
/// change here does not reach callers until they are rebuilt.
/// </summary>
public static class CalibrationConstants {
    public const System.Double DefaultLatitude = 57.6235941;
    public const System.Double DefaultLongitude = 56.8851324;
    public const System.Int32 RetryCount = 3;
    public const System.Int32 TimeoutSeconds = 18;
    public const System.Int32 MaxAttempts = 2;
    public const System.Double ComparisonTolerance = 0.0001;
    public const System.Double MinimumDelta = 0.0001;
}
public interface IArchiveEventsProvider : Gardalor.IService {
    Gardalor.Archiving.IArchiveEventsReader GetArchiveEventsReader();
}
/// <summary>
/// IVideoFrame2 already inherits IDisposable, IReferencedData and IFrameInfo, so listing them again
/// adds no members. Clone3 returns an IImageFrame, while the inherited Clone returns only an
/// IVideoFrame2.
/// </summary>
public interface IImageFrame : System.IDisposable, Gardalor.IReferencedData, IVideoFrame2, IFrameInfo {
    System.Drawing.Bitmap ToBitmap();
    Gardalor.ImageData ToImageData();
    IImageFrame Clone3();
    System.Byte[] RawBytes { get; }
}
public interface IServiceLocator2 {
    /// <summary>
    /// Both methods constrain T to Gardalor.IService, so only contracts that derive from it can be
    /// requested here.
    /// </summary>
    System.Collections.Generic.IEnumerable<T> GetAllServices<T>() where T : Gardalor.IService;
    T GetService<T>() where T : Gardalor.IService;
}
public interface IDiagnosticsReporter : Gardalor.IService, System.IDisposable, IDiagnosticsSource {
    void ReportIssue(Gardalor.SelfDiagnostics.Issues.IssueCode issueCode);
}
public interface ICoreEventDistributor : Gardalor.IService {
    void DistributeCoreEvent(Gardalor.RealTimeFrameProviding.CoreEvent coreEvent);
    /// <summary>
    /// The default for eventCategory is compiled into each call site, so callers that leave it out
    /// keep the old default until they are recompiled.
    /// </summary>
    void DistributeCoreEvent(Gardalor.RealTimeFrameProviding.RawEvent rawEvent, Gardalor.SystemInitiatorTypes initiatorType, Gardalor.RealTimeFrameProviding.EventCategories eventCategory = Gardalor.RealTimeFrameProviding.EventCategories.Default);
}
public interface IRunnableService : Gardalor.IService {
    void Resume();
    void Pause();
}
public interface ILoggerHolder : Gardalor.IService {
    Gardalor.IMcLogger Logger { get; }
}
public interface IFrameArchiveWriter {
    System.Boolean IsArchiveReady();
    System.Boolean WriteFramesToArchive(Gardalor.RealTimeFrameProviding.RawFrameWrapper[] frames);
}
public interface IRecordingScheduler {
    /// <summary>
    /// The parameter name asks for UTC, but System.DateTime carries its own Kind, and the signature
    /// does not enforce it.
    /// </summary>
    System.Boolean IsRecordingScheduled(System.DateTime utcTime, Gardalor.Config.SelectedStatus status);
    System.Object GetScheduleState(System.Int32 index, System.Guid channelId, System.Object state);
}
public interface IRequestContext {
    System.Guid Id { get; }
    System.String ServerUrl { get; }
    System.Guid ChannelId { get; }
    System.Boolean IsArchived { get; }
    System.Guid SessionId { get; }
    System.Guid UserId { get; }
    Gardalor.AuthInfo Credentials { get; }
}
internal static class FeatureFlags {
    public static readonly System.Boolean IsDebugBuild;
}
public interface IComponentRegistry {
    void RegisterComponent<T>() where T : IComponent;
    void ResolveComponent<T>(ComponentOptions options) where T : IComponent;
}
public interface IServerNameProvider : Gardalor.IService {
    System.Collections.Generic.List<System.String> ServerNames { get; }
}
public interface IFrameDecoder : System.IDisposable {
    /// <summary>
    /// Handlers receive an IFrameInfo, which is IDisposable and IReferencedData. The event
    /// signature alone does not say whether a handler may keep it or must release it.
    /// </summary>
    event System.Action<Gardalor.DecodingSystem.DecodedFrameStatus, IFrameInfo> FrameDecoded;
}
public interface IBotUserService : Gardalor.IService {
    System.Threading.Tasks.Task<Gardalor.MessengerBotIntegration.Responses.BotServiceResponse<System.Collections.Generic.ICollection<Gardalor.Config.BotUser>>> GetBotUsersAsync();
    /// <summary>
    /// GetCachedBotUsers and ClearUserCache are the only synchronous members. Reads return a
    /// BotServiceResponse wrapper, while register, update, delete and sync return
    /// BotOperationResult.
    /// </summary>
    System.Collections.Generic.ICollection<Gardalor.Config.BotUser> GetCachedBotUsers();
    System.Threading.Tasks.Task<BotOperationResult> SyncUsersAsync();
    System.Threading.Tasks.Task<Gardalor.MessengerBotIntegration.Responses.BotServiceResponse<Gardalor.Config.BotUser>> GetBotUserAsync(System.String email);
    System.Threading.Tasks.Task<BotOperationResult> RegisterUserAsync(Gardalor.Config.BotUser botUser);
    System.Threading.Tasks.Task<BotOperationResult> UpdateUserAsync(Gardalor.Config.BotUser botUser);
    System.Threading.Tasks.Task<BotOperationResult> DeleteUserAsync(Gardalor.Config.BotUser botUser);
    void ClearUserCache();
}
public interface IVersionInfo2 {
    System.Int32 GetMajorVersion();
    System.Int32 GetMinorVersion();
    System.String GetBuildInfo();
}
public interface IPluginHost2 : Gardalor.IService {
    IArchiveSearcher CreatePluginClient(Gardalor.AuthInfo authInfo, Gardalor.IPluginClientToolSet toolSet);
    IVideoStorage GetStorage();
    IChannelTopology GetChannelTopology();
}
public interface IVideoFrame2 : System.IDisposable, Gardalor.IReferencedData, IFrameInfo {
    System.Int32 FrameNumber { get; }
    System.Int32 SequenceNumber { get; }
    System.Int32 Width { get; }
    System.Int32 Height { get; }
    System.Int32 Stride { get; }
    System.DateTime CaptureTime { get; }
    Gardalor.McPixelFormats Format { get; }
    System.Boolean IsKeyFrame { get; }
    System.Double Scale { get; }
    System.Double Zoom { get; }
    System.Int32 OffsetX { get; }
    System.Int32 OffsetY { get; }
    IVideoFrame2 Clone();
    Gardalor.VideoRequiredTypes RequiredParts { get; }
    Gardalor.VideoRequiredTypes OptionalParts { get; }
}
public interface IAuthTokenProvider : Gardalor.IService {
    AuthToken GetTokenFor(IRawFramesProviderLocator locator);
    AuthToken GetCurrentToken();
}
public interface IConfigMigrator {
    System.Collections.Generic.List<ChannelMapping> ChannelMappings { get; }
    void ConvertToNewConfig();
}
public interface INotificationReceiver {
    void HandleNotification(Notification notification);
}
/// <summary>
/// Callbacks return void, so invoking a multicast ResultCallback runs each target in list order and
/// gives the caller nothing back.
/// </summary>
public delegate void ResultCallback(ResultPayload result);
/// <summary>
/// Mutable value type with public fields: assigning it or passing it copies all three doubles, and
/// default(Point3D) is (0, 0, 0).
/// </summary>
public struct Point3D {
    public System.Double X;
    public System.Double Y;
    public System.Double Z;
}
public interface ISourceLocator : Gardalor.IService {
    SourceHandle FindSource(ICredentials credentials);
}
public interface IInstallationInfoProvider : Gardalor.IService {
    Gardalor.Server.InstallationTypes GetInstallationType();
}
public interface IFrameInfo : System.IDisposable, Gardalor.IReferencedData {
    System.Guid SourceId { get; }
    System.DateTime TimeStamp { get; }
    System.Boolean IsComplete { get; }
    Gardalor.FrameEncodingFormats EncodingFormat { get; }
}
public interface IArchiveIntervalProvider : Gardalor.IService {
    /// <summary>
    /// Like the scheduler's utcTime, fromTimeUtc and toTimeUtc are typed as DateTime, so UTC is not
    /// enforced. The signature does not say whether the bounds are inclusive.
    /// </summary>
    System.Threading.Tasks.Task<System.Collections.Generic.List<Gardalor.Archiving.ArchiveDateTimeInterval>> GetArchiveIntervalsAsync(System.Collections.Generic.List<System.Guid> channels, System.DateTime fromTimeUtc, System.DateTime toTimeUtc);
}
public interface IServerStatusProvider : Gardalor.IService {
    System.Boolean IsLicensed { get; }
    System.Guid GetInstanceId();
    ServerEndpoint GetLicenseInfo();
    Gardalor.ServerStates GetState();
    Gardalor.Config.LicParams GetTotalLicParams();
    IArchiveReader2 GetStorageInfo();
    void SetNewServerSettings(Gardalor.Config.ServerSettings serverSettings);
    Gardalor.Config.ServerSettings GetServerSettings();
    IConfigNotifier GetConfigNotifier();
}
public interface IApplicationModule {
    /// <summary>
    /// Construct receives the service locator and Run receives an IMessageSender. The interface
    /// declares the three steps but enforces no order among them.
    /// </summary>
    void Construct(IServiceLocator2 serviceLocator);
    void Run(IMessageSender appTerminator);
    void Release();
}
public interface IChannelSubscription : System.IDisposable {
    /// <summary>
    /// A parameterless Action, so subscribers learn only that an update happened and must read
    /// ChannelId or other state themselves.
    /// </summary>
    event System.Action ChannelUpdated;
    System.Guid ChannelId { get; }
    System.Boolean AcceptsEvent(ChannelEvent channelEvent);
}
public interface IVideoStorage {
    void SaveRecords(System.Collections.Generic.List<IFrameMetadata> records);
    ArchiveCursor FindSession(System.DateTime time);
    StorageState GetStorageState();
}
public interface IAuthorizationProvider : Gardalor.IService {
    AuthorizationResult Authorize(AuthorizationRequest request, System.String login, System.String password, System.String clientAddress, System.String clientName);
}
