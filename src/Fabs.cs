/*
 * Declares the contracts shared across the video program: service interfaces, small data structs,
 * delegate types, a table of command-name strings and native face-detection bindings. The P/Invoke
 * imports are the only members that carry behavior here. Several interfaces are linked:
 * IDecodingService hands out an IVideoDistributorFactory, IAuthService.ResolveRights consumes an
 * IFrameTimeMapper, and ITrackingSearchSession returns ICameraInfo and raises
 * ArchiveStateChangedHandler events. Several interfaces also extend IService, and some add
 * IDisposable, so their holders are responsible for disposing them.
 */
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Analysis.CrossCameraTracking;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.DecodingProviding;
using Gardalor.DirectView.Base;
using Gardalor.NewArchive;
using Gardalor.PlatformInvoke.FFmpeg;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Sound;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

/// <summary>
/// Lets callers step from one TrackedFrame to its neighbours, find one by time or list them all;
/// IAuthService.ResolveRights takes an instance of it together with an ArchiveCursor.
/// </summary>
public interface IFrameTimeMapper
{
    TrackedFrame GetPreviousItem(TrackedFrame frame);
    TrackedFrame GetNextItem(TrackedFrame frame);
    TrackedFrame GetItemAt(DateTime time);
    IEnumerable<TrackedFrame> GetAllItems();
}


/// <summary>
/// Offers three ways to get frames: Play starts playback, RequestNextFrames queues a request with a
/// limit on sequential commands, and GetNextFrames returns an IFrameResultReader within a timeout
/// for a given groupId.
/// </summary>
public interface IVideoPlayer : IDisposable
{
    void FindVideoFrame(DateTime findTime);
    /// <summary>
    /// Here startTime comes before searchType, but in RequestNextFrames and GetNextFrames the order
    /// is reversed, so positional arguments cannot be copied between these calls unchanged.
    /// </summary>
    void Play(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxBufferedFrames, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false, SearchTypes searchType = SearchTypes.Nearest);
    bool IsPlaying { get; }
    void RequestNextFrames(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxSequentialCommands, int maxBufferedFrames, SearchTypes searchType = SearchTypes.Nearest, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false);
    bool IsBuffering { get; }
    IFrameResultReader GetNextFrames(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxBufferedFrames, int timeoutMs, Guid groupId, SearchTypes searchType = SearchTypes.Nearest, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false);
    void Stop();
    bool IsSearching { get; }
    void FindFragments(DateTime fromTime, DateTime toTime);
}






public interface IVersionInfo
{
    string GetProductName();
    Version GetProductVersion();
}

/// <summary>
/// Both creators take the same arguments and differ only in the buffer type of the returned
/// distributor: ImageBuffer for the shared-memory variant, GpuImageBuffer for the GPU variant.
/// </summary>
public interface IVideoDistributorFactory
{
    IDecodedVideoDistributor<ImageBuffer> CreateSharedMemoryVideoDistributor(IRawFramesProvider rawFramesProvider, RenderSize renderSize, Gardalor.StreamTypes requestStreamType, RotationModes rotationMode, AdditionalDecodingInfo additionalDecodingInfo, IppScaleQuality scaleQuality);
    IDecodedVideoDistributor<GpuImageBuffer> CreateGpuVideoDistributor(IRawFramesProvider rawFramesProvider, RenderSize renderSize, Gardalor.StreamTypes requestStreamType, RotationModes rotationMode, AdditionalDecodingInfo additionalDecodingInfo, IppScaleQuality scaleQuality);

    IVideoDistributorHandle GetDistributorHandle(Guid channelId, bool flag);
}

/// <summary>
/// Follows the Try pattern: the return value says whether the out chunk may be used.
/// </summary>
public interface IRawFrameConverter
{
    bool TryConvert(RawFrameWrapper frame, out ConvertedChunk chunk);
}

/// <summary>
/// Binds the same three Cdecl entry points to two library names, once unsuffixed and once with 64,
/// so the caller chooses which set to call. The methods are unsafe, so callers need an unsafe
/// context.
/// </summary>
public static class FaceDetectNative
{
    const string FaceDetectLibrary = "facedetect";
    const string FaceDetectLibrary64 = "facedetect64";

    /// <summary>
    /// The cascade argument is the address of the caller's IntPtr, so the library works on the
    /// caller's handle variable directly; the path is marshalled as a null-terminated ANSI string.
    /// </summary>
    [DllImport(FaceDetectLibrary, EntryPoint = "InitializeCascade", CallingConvention = CallingConvention.Cdecl)]
    public unsafe static extern int InitializeCascade(IntPtr* cascade, [MarshalAs(UnmanagedType.LPStr)] string cascadePath);

    [DllImport(FaceDetectLibrary, EntryPoint = "FreeCascade", CallingConvention = CallingConvention.Cdecl)]
    public unsafe static extern void FreeCascade(IntPtr* cascade);

    /// <summary>
    /// Stride is passed apart from width and bytesPerPixel, so row padding is allowed. Results come
    /// back through the caller's faceCount, faceX, faceY and faceSize pointers, which means the
    /// caller provides that memory.
    /// </summary>
    [DllImport(FaceDetectLibrary, EntryPoint = "DetectFaces", CallingConvention = CallingConvention.Cdecl)]
    public unsafe static extern int DetectFaces(byte* image, Int32 width, Int32 height, Int32 stride, Int32 bytesPerPixel, Int32 minFaceSize, Int32 maxFaceSize, Int32 minNeighbors, double scaleFactor, IntPtr* cascade, int* faceCount, int* faceX, int* faceY, int* faceSize);

    /// <summary>
    /// These mirror the three imports above, with identical signatures against the 64-suffixed
    /// library.
    /// </summary>
    [DllImport(FaceDetectLibrary64, EntryPoint = "InitializeCascade", CallingConvention = CallingConvention.Cdecl)]
    public unsafe static extern int InitializeCascade64(IntPtr* cascade, [MarshalAs(UnmanagedType.LPStr)] string cascadePath);

    [DllImport(FaceDetectLibrary64, EntryPoint = "FreeCascade", CallingConvention = CallingConvention.Cdecl)]
    public unsafe static extern void FreeCascade64(IntPtr* cascade);

    [DllImport(FaceDetectLibrary64, EntryPoint = "DetectFaces", CallingConvention = CallingConvention.Cdecl)]
    public unsafe static extern int DetectFaces64(byte* image, Int32 width, Int32 height, Int32 stride, Int32 bytesPerPixel, Int32 minFaceSize, Int32 maxFaceSize, Int32 minNeighbors, double scaleFactor, IntPtr* cascade, int* faceCount, int* faceX, int* faceY, int* faceSize);
}

public interface ICameraController : IDisposable
{
    void Execute(CameraCommand command);

    event EventHandler<EventArg<RawEvent>> NewEvent;
}

public interface ISocketService : IService
{
    Socket OpenSocket(string host, int port);
    void CloseSocket(Socket socket);
}

/// <summary>
/// A frame can be shown either from a raw pointer to decoded bytes with its size, stride and pixel
/// format, or from a device buffer. Each call reports success as a bool.
/// </summary>
public interface IFrameDisplay
{
    bool DisplayBytes(DateTime frameTimeUtc, int frameWidth, int frameHeight, int frameStride, McPixelFormats frameFormat, IntPtr decodedBytesPtr);
    bool DisplayTexture(DateTime frameTimeUtc, IDirectViewDeviceBuffer directViewDeviceBuffer);
}

public interface IAuthService : IService
{
    ArchiveCursor ResolveRights(IFrameTimeMapper mapper, ArchiveCursor cursor);
    IVideowallConfigSource Authenticate(AuthInfo authInfo, String password);
}


/// <summary>
/// The caller passes in the row and column lists, so it owns the collections that receive the
/// results.
/// </summary>
public interface IBlockProcessor
{
    void DetectMotion(int width, int height, int stride, int blockSize, int threshold, byte[] frame, List<int> blockRows, List<int> blockColumns);
}


/// <summary>
/// These are const fields, so their values are compiled into every referencing assembly, and
/// changing one means rebuilding those callers.
/// </summary>
public static class CommandNames
{
    public const string ReservingCommand = "Reserving";
    public const string ApplyConfigsCommand = "ApplyConfigs";
    public const string AutoUpdateCommand = "AutoUpdate";
    public const string ArchiveActionsCommand = "ArchiveActions";
    public const string ArchiveServerSelectsCommand = "ArchiveServerSelects";
    public const string LicenseInstallCommand = "LicenseInstall";

}

public interface IFrameFactory : IService
{
    RawFrameWrapper CreateRawFrame(FrameTypes ft, FrameEncodingFormats ef, ReusableArray<byte> undecData);
    ISoundEncoderFabric CreateSoundEncoderFabric();
    ISoundDecoder CreateFrameBuffer();
    DecodedVideoFrame CreateBitmapFrame(byte[] data, int width, int height);

    ImageBuffer ConvertImage(IReferencedImage image, ImageBuffer buffer, McPixelFormats format);

    IDecodedFrame CreateRawBuffer(byte[] data, int width, int height);
    /// <summary>
    /// The second overload also takes a target size alongside the crop rectangle.
    /// </summary>
    DecodedVideoFrame CropFrame(DecodedVideoFrame frame, Int32Rect rect);
    DecodedVideoFrame CropFrame(DecodedVideoFrame frame, Int32Rect rect, System.Drawing.Size size);
    IFrameQueue CreateFrameQueue(bool flag = false);

    /// <summary>
    /// The CPU async and sync distributors take the same three inputs and differ only in the
    /// returned interface.
    /// </summary>
    IAsyncDistributor CreateCpuAsyncDistributor(IRawFramesProvider rawFramesProvider, Gardalor.IpDevices.ChannelStreamTypes channelStreamType, IFrameSubscriber subscriber);

    IFrameSyncSource CreateCpuSyncDistributor(IRawFramesProvider rawFramesProvider, Gardalor.IpDevices.ChannelStreamTypes channelStreamType, IFrameSubscriber subscriber);
}

public interface IFrameSource
{
    event Action<RawFrameWrapper> NewFrame;
    void SeekToTime(DateTime time);
    void ClearFrames();
}


/// <summary>
/// Both conversions are limited to ServiceDependency subtypes; only ToPacket takes SearchSettings.
/// </summary>
public interface IEventSearchFactory
{
    SearchOutcome ToPacket<T>(T source, SearchSettings settings) where T : ServiceDependency;
    SearchOutcome FromPacket<T>(T source) where T : ServiceDependency;
}


/// <summary>
/// StartSearch reports whether a search began. Later calls return ITrackingSearchSession objects to
/// walk the results.
/// </summary>
public interface ICrossCameraTracker
{
    bool StartSearch(Guid channelId, DateTime time, CrossCameraTrackingStartSearchDirection direction, bool flag, TrackingSettings settings);
    void CancelSearch();
    ITrackingSearchSession ReadNextPart(FramePartLink link, IChannelGroupIndex groupIndex, ArchiveCursor cursor);

    ITrackingSearchSession FindPattern(IndexatorPattern pattern, DecodedVideoFrame frame, IChannelGroupIndex groupIndex);
    List<TrackedFrame> GetFrameParts(List<FramePartWithReqId> parts);
}

/// <summary>
/// Used as the type of ITrackingSearchSession.ArchiveStateChanged.
/// </summary>
public delegate void ArchiveStateChangedHandler(bool noArchive);

public interface IDecodingService : IService, IDisposable
{
    IVideoDistributorFactory GetDistributorFactory();
}

internal interface IErrorHandler
{
    void HandleError(Exception exception);
    void ClearErrors();
}

public interface ICommandExecutor
{
    void ExcecuteCommand(ExecutableCommand command);
}

/// <summary>
/// Both maps return SortedList keyed by channel Guid, so enumeration follows Guid order rather than
/// input order.
/// </summary>
public interface IPlanScheduler
{
    void Initialize(List<Plan> planList);
    SortedList<Guid, DateTime> MapChannelTimes(List<Tuple<Guid, DateTime>> channelTimes);
    SortedList<Guid, TimeSpan> GetTimeOffsets(Guid channelId, DateTime time);
}


public interface ICaptionSettingsService : IService
{
    CaptionParameters CaptionParameters { get; set; }
}

public delegate bool ConditionCheck();

/// <summary>
/// Drives are addressed by name string in every per-drive call.
/// </summary>
public interface IDriveMonitor
{
    void RefreshDrives();
    List<DriveHardware> GetDrives();
    void UpdateDrive(string driveName);

    DriveHardwareSmartInfo GetDriveSmartInfo(string driveName);
}


/// <summary>
/// A struct whose Labels, Inputs and Outputs are reference types, so copying a record copies only
/// the references, and the copies share those collections.
/// </summary>
public struct DetectionRecord
{
    public PossibleClasses Classes;
    public bool IsValid;
    public bool IsFixed;
    public double Score;
    public Dictionary<int, string> Labels;
    public List<TrackPoint> Inputs;
    public List<TrackPoint> Outputs;
    public double Weight;
}

/// <summary>
/// Execute returns object, so callers must cast the result themselves.
/// </summary>
public interface IIntegrationTask
{
    bool IsEnabled { get; }
    Guid Id { get; }
    int Priority { get; }
    bool IsRunning { get; }

    object Execute(IClientIntegration gardalorClientIntegration);
}

public interface IConfigSource
{
    IConfigSection GetSettings();
}


public interface ICameraInfo
{
    CameraType FrameKind { get; }
    double Scale { get; }
    String Caption { get; }
}

/// <summary>
/// A mutable struct: changing X or Y on a copy does not affect the original.
/// </summary>
public struct Vector2D
{
    public double X;
    public double Y;
}

public interface IVersionedService : IService
{
    Version Version { get; }
}

/// <summary>
/// Returns the similarity through an out value; the bool says whether a match was found.
/// </summary>
public interface ISimilarityMatcher
{
    bool TryMatch(TrackedSubject subject, List<TrackedSubject> candidates, bool flag, out double similarity);
}

public interface ICameraStreamsService : IService, IDisposable
{
    List<CameraStreamsInfo> GetCameraStreams();
    void RefreshCameraStreams();
}

/// <summary>
/// SelectNext takes a step direction with the candidate items and channel ids and reports whether
/// it moved. ItemChanged passes the new item and an int alongside it.
/// </summary>
public interface ITrackingSearchSession
{
    DateTime StartTime { get; set; }
    DateTime EndTime { get; set; }
    bool SelectNext(CrossCameraTrackingStepSearchDirection direction, List<TrackedObject> items, List<Guid> channelIds);

    bool IsForward { get; }
    bool IsEmpty { get; }
    TrackedObject CurrentItem { get; }
    event Action<TrackedObject, int> ItemChanged;
    event ArchiveStateChangedHandler ArchiveStateChanged;

    int IndexOf(IList<TrackedObject> items, TrackedObject item);
    ICameraInfo GetItemState(TrackedObject item);
    List<Guid> GetItemIds();
    void Reset();
}

/// <summary>
/// LoadFrames returns a count and hands back the frames and their links as out arrays.
/// LoadFramesWithDepends also takes the previous arrays and reports a position through pos.
/// </summary>
public interface IFrameLoader
{
    Int32 LoadFrames(FrameLink link, Int32 offset, Int32 framesNum, Boolean forward, Boolean isCanSkip, Double speed, Boolean isOnlyI, out RawFrameWrapper[] frames, out FrameLink[] linksReadArchiveDataHeader);
    FrameLink FindNextLink(FrameLink link, FrameTypes frameTypes, bool forward, bool flag);
    Int32 LoadFramesWithDepends(FrameLink link, Int32 offset, Int32 framesNum, Boolean forward, RawFrameWrapper[] prevFrames, FrameLink[] prevLinks, Boolean isLoadOnlyI, out Int32 pos, out RawFrameWrapper[] frames, out FrameLink[] links);
    /// <summary>
    /// Forward is nullable here, unlike in the other lookups, so a caller can leave the direction
    /// unspecified.
    /// </summary>
    FrameLink FindLink(Guid channelId, DateTime time, Boolean? forward, FrameTypes frameTypes);
    List<FrameLink> GetLinks(Guid channelId, DateTime time, bool forward, Int32 count, FrameTypes frameTypes);
    Int32 GetVideoFragments(Guid channelId, DateTime fromTime, DateTime toTime, Int32 maxCount, out VideoFragment[] fragments);
    Int64 GetArchiveSize();

}

/// <summary>
/// Each result type has a matching Merge and Search overload: Merge combines two results, and
/// Search applies parameters to an existing result.
/// </summary>
public interface IEventSearchService
{
    FindSpecialEventsResult Merge(FindSpecialEventsResult first, FindSpecialEventsResult second);
    FindUnifiedLogEventsResult Merge(FindUnifiedLogEventsResult first, FindUnifiedLogEventsResult second);

    FindSpecialEventsResult Search(FindSpecialEventsResult result, SpecialEventsSearchParams searchParams);
    FindUnifiedLogEventsResult Search(FindUnifiedLogEventsResult result, UnifiedLogEventsSearchParams searchParams);
}

