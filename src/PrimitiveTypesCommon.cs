/*
 * Declares the contracts that the rest of the program codes against: frame display, loading,
 * writing and decoding, archive synchronization and playback, service lookup, and small callbacks
 * and flag holders. Only declarations appear here, so every behavior lives in implementers. The
 * signatures fix the data handed between steps: loading yields RawFrameWrapper arrays with
 * FrameLink arrays, decoding turns a FrameRef into an IDecodedVideoFrame or ISoundFrame, and
 * writing takes RawFrameWrapper arrays again. Many interfaces extend IService, which is what
 * IServiceResolver's generic lookups require, and many extend IDisposable, so whoever obtains one
 * must dispose it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Archiving;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;
using Gardalor.SelfDiagnostics;
using Gardalor.SelfDiagnostics.Issues;
using Gardalor.Sound;



/// <summary>
/// Offers two ways to show a frame: raw decoded pixels behind a native pointer, or a device buffer.
/// Each method reports its outcome as a bool.
/// </summary>
public interface IFrameDisplay
{
    /// <summary>
    /// Stride is the byte length of one row and can exceed width times bytes per pixel, so row
    /// addressing must step by frameStride rather than frameWidth.
    /// </summary>
    bool DisplayBytes(
       DateTime frameTimeUtc, int frameWidth, int frameHeight, int frameStride, McPixelFormats frameFormat, IntPtr decodedBytesPtr
    );

    bool DisplayTexture(DateTime frameTimeUtc, Gardalor.DirectView.Base.IDirectViewDeviceBuffer directViewDeviceBuffer);
}

public interface IFrameLoader
{
    /// <summary>
    /// The int return value comes with two out arrays, one of frames and one of links, so callers
    /// get counts and data from a single call.
    /// </summary>
    int LoadFrames(
        FrameLink link, int offset, int framesNum, bool forward, bool isCanSkip, 
        double speed, bool isOnlyI, out RawFrameWrapper[] frames, out FrameLink[] linksReadArchiveDataHeader
    );

    /// <summary>
    /// includeCurrent decides whether the starting link itself may count as the match.
    /// </summary>
    FrameLink FindLink(FrameLink link, FrameTypes frameTypes, bool forward, bool includeCurrent);

    /// <summary>
    /// Unlike LoadFrames, this takes earlier frames and links as input and also reports a pos value
    /// alongside the new arrays.
    /// </summary>
    int LoadFramesWithDepends(
        FrameLink link, int offset, int framesNum, bool forward,
        RawFrameWrapper[] prevFrames, FrameLink[] prevLinks, bool isLoadOnlyI,
        out int pos, out RawFrameWrapper[] frames, out FrameLink[] links
    );

    /// <summary>
    /// forward is nullable here, unlike in the other lookups, which gives a third state besides
    /// forward and backward.
    /// </summary>
    FrameLink FindLinkAt(Guid channelId, DateTime time, bool? forward, FrameTypes frameTypes);
    List<FrameLink> GetLinks(Guid channelId, DateTime time, bool forward, int count, FrameTypes frameTypes);
    /// <summary>
    /// As with LoadFrames, the return value is a count and the items arrive through an out array,
    /// with maxCount bounding the request.
    /// </summary>
    int GetFragments(Guid channelId, DateTime from, DateTime to, int maxCount, out VideoFragment[] fragments);

    long GetArchiveSize();
}

public interface IFrameWriter : IDisposable, ICloseableResource
{
    /// <summary>
    /// saveDependencies defaults to true, so omitting it behaves like passing true.
    /// </summary>
    SaveFrameStatus WriteFrame(bool isVideo, RawFrameWrapper[] frames, RotationModes rotationModes, Guid srcId, String channelName, bool saveDependencies = true);
}

public interface IChannelSubscription : IDisposable
{
    /// <summary>
    /// Action carries no arguments, so handlers must read ChannelId again to learn the new channel.
    /// </summary>
    event Action ChannelChanged;
    Guid ChannelId { get; }
    bool Subscribe(SubscriptionParams subscriptionParams);
}

public interface IOptimalParamsProvider : IDisposable
{
    /// <summary>
    /// The event carries no data, so handlers call GetOptimalDecodedVideoParams again to get the
    /// new values.
    /// </summary>
    event Action OptimalParamsChanged;
    DecodedVideoParams GetOptimalDecodedVideoParams(RequestedVideoParams requestedVideoParams);
}

/// <summary>
/// Exposes the audio format both as separate fields and as one WaveFormat, along with the raw
/// sample bytes.
/// </summary>
public interface ISoundFrame : IDisposable, IReferencedData, IMediaFrame
{
    int SampleRate { get; }
    int BitsPerSample { get; }
    int Channels { get; }
    int SamplesPerFrame { get; }
    WaveFormat Format { get; }
    byte[] Samples { get; }

    double GetDuration();
}

public interface IFrameDecoder: IDisposable
{
    /// <summary>
    /// popData defaults to true; sound decoding has no equivalent switch.
    /// </summary>
    IDecodedVideoFrame DecodeVideoFrame(FrameRef fr, bool popData = true);
    ISoundFrame DecodeSoundFrame(FrameRef fr); 
}

public interface IArchiveSynchronizerFactory
{
    IArchiveSynchronizer CreateSynchronizer(Guid channelId, IFrameWriterStream writerStream);

    /// <summary>
    /// Unlike CreateSynchronizer, this variant also needs an archive type and a
    /// ReplicationSheduler.
    /// </summary>
    IArchiveSynchronizer CreateExternalReplicationArchiveSynchronizer(Guid chanelId, IFrameWriterStream archiveFramesWriterStream, ArchiveTypes archiveType, ReplicationSheduler replicationSheduler);
}

public interface IArchiveSynchronizer : IDisposable
{
    Guid ChannelId { get; }
    ArchiveTypes ArchiveType { get; }
    IFrameWriterStream Writer { get; }
    /// <summary>
    /// Receives the time source, archive writer, frame feed and server id together in one call.
    /// </summary>
    void StartSynchronization(ILastTimeProvider lastTimeProvider, IFrameArchiveWriter archiveWriter, IFrameFeed frameFeed, Guid serverId);
    void Synchronize();
    void NotifyAboutRealtimeVideoFrame(RawFrameWrapper rawFrame);
}

public interface IDecodedVideoFrame : IDisposable, IReferencedData, IVideoFrame, IMediaFrame
{
    System.Drawing.Bitmap GetBitmap();
    ImageData GetImageData();
    IDecodedVideoFrame Clone2();
    byte[] Data { get; }
}


public interface IArchivePlayer2 : IDisposable
{
    void Pause();
    IArchiveFrameTicket GetCurrent();
    void SetPosition(IArchiveFrameTicket ticket);
    void SetStart(IArchiveFrameTicket ticket);
    void SetTime(DateTime time);
    void SetRange(DateTime from, DateTime to);
    /// <summary>
    /// The leading parameters are required. searchType defaults to Nearest, time to null, and the
    /// three trailing flags to false.
    /// </summary>
    IArchiveFrameTicket Search(
        bool setCurFrameToReturnIfNotFound, double speed, bool flip, bool canSkip, int offset, int framesNum, Guid channelId, SearchTypes searchType = SearchTypes.Nearest, DateTime? time = null,
        bool notSetCurFrametoDisplay = false, bool isLoadOnlyI = false, bool isLoadOnlyIInDependentGroup = false
    );
}

public interface IFrameInfo
{
    AbstractIndex Source { get; }
    double FrameRate { get; }
    String Codec { get; }
}

public interface IReportProvider : IService
{
    IEnumerable<T> GetReports<T>() where T : Gardalor.GUI.Reports.IReport;

    /// <summary>
    /// Selects a report by a runtime Type while still returning it as T.
    /// </summary>
    T GetReport<T>(Type reportType) where T : Gardalor.GUI.Reports.IReport;
}

public interface IServiceLocator : IService
{
    /// <summary>
    /// Being generic over T lets a struct request be passed without boxing.
    /// </summary>
    ServiceResource GetResource<T>(T request) where T : IProcessingRequest;

    ICommandHandler GetResourceByName(String name);
}

public interface IResultProvider2
{
    ResultConfig GetConfig();
}


public interface ILoggingService : IService
{
    IMcLogger Logger { get; }
}




internal interface IValueSource
{
    FrameSource GetFrameSource();
    bool TryGetFrame(out SourceFrame frame);
}

public interface IUserHolder
{
    User User { get; set; }
}        


/// <summary>
/// Mutable value type: assigning it copies all three fields, so changing a copy leaves the original
/// untouched.
/// </summary>
public struct StateFlags
{
    public bool Enabled;
    public bool IsRecording;
    public bool IsLocked;
}

internal interface IFeatureFlags
{
    string Name { get; }
    /// <summary>
    /// Only IsEnabled has a setter; every other flag here is read-only through this interface.
    /// </summary>
    bool IsEnabled { get; set; }
    bool IsVisible { get; }
    bool IsSupported { get; }
    bool IsAvailable { get; }
    bool IsLicensed { get; }
    bool IsReadOnly { get; }
}


public interface IAuthenticator: IDisposable
{
    /// <summary>
    /// C# forces the implementer to assign credentials on every normal return, including failed
    /// authentication.
    /// </summary>
    bool Authenticate(AuthorizationChecker authorizationChecker, INotifiable issueNotifier, AuthorizationParams authorizationParams, out ServerConnectionOptions credentials); 
}

public interface IProcessLauncher
{
    void StartProcess(ProcessStartInfo startInfo);
    Process[] FindProcesses(ProcessFilter filter);
}

/// <summary>
/// Same shape as Func&lt;bool&gt;, yet a distinct type, so the two need an explicit conversion.
/// </summary>
public delegate bool BoolCallback();

public interface ISocketFactory: IService
{
    Socket CreateSocket(string host, int port);
    /// <summary>
    /// Pairs with CreateSocket so that sockets can be handed back to the factory.
    /// </summary>
    void ReleaseSocket(Socket socket);
}

public interface IArchiveObserver : IService
{
    /// <summary>
    /// commonConfigGetter is a delegate, so the config is read whenever the observer invokes it,
    /// not captured once at Start.
    /// </summary>
    void Start(
        Guid observerId,
        Func<CommonConfig> commonConfigGetter,
        Gardalor.ConfigProviding.Requests.Server.ArchiveInfo.IArchiveInfoRequestCreator archiveInfoRequestCreator
    );
    void Stop();
    Dictionary<Guid, ArchiveServerInfo> GetArchiveServersInfo();
}

public interface IFrameLinkSource
{
    FrameLinkEntry GetPrevious(FrameLinkEntry entry);
    FrameLinkEntry GetNext(FrameLinkEntry entry);
    FrameLinkEntry GetAt(DateTime time);
    IEnumerable<FrameLinkEntry> GetAll();
}

public interface IDataProvider
{
    ArchiveInfoData GetArchiveInfo();
}

public interface IClientProcessor
{
    bool IsEnabled { get; }
    Guid Id { get; }
    int Priority { get; }
    bool IsAsync { get; }
    /// <summary>
    /// Returns object, so callers cast the result.
    /// </summary>
    object Execute(ClientProcessorExecContext clientProcessorExecContext);
}

public interface IDiagnosticsReporter : IDisposable
{
    void Report(SelfDiagnosticsIssue issue);
    void Flush();
    void Reset();
}

public delegate void NoArchiveHandler(bool noArchive);


public interface IVersionInfo
{
    string GetVersionText();
    Version GetProductVersion();
}

public interface IServiceAccessors : IService
{
    IPlanScheduler GetCameraService();
    IFrameEncoder GetArchiveService();
    IDataLookup GetLookupService();
    IMatchFinder GetEventService();
    IPatternIndexBuilder GetReportService();
    ISimilarObjectFinder GetStorageService();
}

public interface IItemCollection
{
    void LoadPartitions(List<IFramePart> parts);
    ItemPartition GetPartition(DateTime time);
    PartitionInfo GetPartitionInfo();
}

public interface IDataLookup
{
    ResolvedPosition ResolvePosition(AbstractIndex index, double position);
}

public interface IChannelFactory
{
    IArchivePlayer Create(bool isDvr, Guid channelId);
}

public interface IStartStoppable
{
    void Activate();
    void Deactivate();
}

public interface IStreamReader
{
    /// <summary>
    /// attempts defaults to 5 and offset to 0.
    /// </summary>
    IDataSender AnalyzeStream(Stream stream, int attempts = 5, int offset = 0);
}



public interface IStringSink
{
    void Write(string value);
}

/// <summary>
/// Gathers many services behind one entry point. GetAuthService is its only accessor that takes an
/// argument.
/// </summary>
public interface IServiceHub : IService
{
    IDeviceDescriptor GetLicenseService();

    IDataProvider GetDataProvider();

    IStatusSink GetStatusSink();

    IResultProvider3 GetNetworkService();

    SystemService GetSystemService();

    IStringSink GetStateService();

    AuthService GetAuthService(AuthInfo authInfo);

    INetworkInfo GetNetworkManager();

    IStreamReader GetStorageManager();
    DiskService GetDiskService();
    IStringPermissionChecker GetHardwareService();
    IResultProvider GetLoggingService();
    IServiceManager GetDiagnosticsService();

    IProcessLauncher GetProcessLauncher();

    IDriveProvider GetConfigStore();

    IBufferProvider GetRecordingService();

    IStartStoppable GetStartStopService();
    IPositionSetter GetThrottleService();
    PersistenceService GetPersistenceService();
    IVersionInfo GetVersionInfo();

    TimeService GetTimeService();
}
public interface IServiceResolver {

    /// <summary>
    /// Both lookups are constrained to IService, so only types extending IService can be resolved
    /// through them.
    /// </summary>
    IEnumerable<T> GetServices<T>() where T : IService;
    T GetService<T>() where T : IService;
}
public interface ICameraStreamsProvider : IService, IDisposable
{
    List<CameraStreamsInfo> GetCameraStreams();
    /// <summary>
    /// Takes and returns nothing; updated data is read back through GetCameraStreams.
    /// </summary>
    void Refresh();
}
