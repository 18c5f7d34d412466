/*
 * Declares service and data contracts plus one internal static class that binds three native
 * color-conversion functions. The native binding keeps a convertor handle as an IntPtr passed by
 * reference to each entry point, so the native side can write to it during creation and freeing,
 * and the same handle goes to Convert. The interfaces cover analysis control, socket connection,
 * the video server's state, archive search, archive playback, plan scheduling, video frames and
 * frame references, service resolution and external system registration. Several IVideoServer
 * members carry Obsolete attributes whose messages name replacement IVideoServerProvider methods.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using Gardalor.Analysis.CrossCameraTracking;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.ClientServer;
using Gardalor.ClientServer.WebSockets;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.ExternalSystemSync;
using Gardalor.NewArchive;
using Gardalor.PlatformInvoke.FFmpeg;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Security;

public interface IAnalysisManager : Gardalor.IService, IAnalysisHost
{
	void SetAnalysisEnabled(bool enabled);

	void InitializeAnalysersFabric(IEventWriter archiveWriter, IReplicationSynchronizerFactory archiveSynchronizing, IReplicationArchiveProvider replicationArchiveProvider);

	/// <summary>
	/// Needs the server event receiver and channel type along with the channel id, unlike
	/// AddChannel which takes only the id.
	/// </summary>
	IChannelAnalyser CreateAndAddChannelAnalyser(Guid channelId, ServerEventReceiver serverEventReceiver, ChannelInServerType channelType);

	void InitializeAnalysers();

	void StartAnalysers();

	void StopAnalysers();

	void ReloadAnalysers();

	void SetAnalysisThreadCount(int count);

	void AddChannel(Guid channelId);

	void RemoveChannel(Guid channelId);

	void StartChannelAnalysis(Guid channelId);

	void StopChannelAnalysis(Guid channelId);

	void PauseAnalysers();

	void ResumeAnalysers();

	void ClearAnalysers();
}

public interface INameListProvider
{
	IEnumerable<string> GetNames();
}

public interface ISocketConnector : Gardalor.IService
{
	Socket Connect(string host, int port);

	void Close(Socket socket);
}


public interface IVideoServer
{
	/// <summary>
	/// Obsolete members still compile, but every use raises a build warning carrying this message.
	/// </summary>
	[Obsolete("Используйте сервис IVideoServerProvider.GetServerSettings()")]
	ServerSettings ServerSettings { get; }

	[Obsolete("Используйте сервис IVideoServerProvider.GetArchiveReader()")]
	IArchiveReader2 GetArchiveReader();

	[Obsolete("Используйте сервис IVideoServerProvider.ApplyServerSettings()")]
	void SetNewServerSettings(ServerSettings settings);

	[Obsolete("Используйте сервис IVideoServerProvider.GetServerId()")]
	Guid ServerId { get; }

	[Obsolete("Используйте сервис IVideoServerProvider.GetServerNetworkSettings()")]
	ServerEndpoint NetworkSettings { get; }

	[Obsolete("Используйте сервис IVideoServerProvider.GetServerState()")]
	Gardalor.ServerStates ServerState { get; }

	bool IsRunning { get; }

	string ServerName { get; }

	string ServerVersion { get; }

	Gardalor.IncorrectConfigProblem ConfigProblem { get; }

	SubSystemStates SubSystemStates { get; }

	Gardalor.ServerProblems ServerProblems { get; }

	DateTime StartTime { get; }

	void Initialize();

	bool IsConfigValid();

	void Shutdown();

	ServerStateSaveable GetServerState(Gardalor.ServerStateAccess access);

	void SaveServerState();

	[Obsolete("Используйте сервис IVideoServerProvider.GetTotalLicParams()")]
	LicParams LicenseParameters { get; }

	List<Gardalor.DriveHardwareSmartInfo> DrivesSmartInfo { get; set; }

	bool IsReplicationServer { get; }

	ReplicationInfo GetReplicationInfo();

	bool IsConfigChanged { get; set; }

	IConfigNotifier GetConfigNotifier();

	/// <summary>
	/// Exposed as plain objects, so callers can do little with them beyond locking on them or
	/// comparing them.
	/// </summary>
	object ConfigLock { get; }

	object StateLock { get; }

	[Obsolete("Используйте сервис ICoreEventsDistributor.DistributeCoreEvent()")]
	void DistributeCoreEvent(CoreEvent coreEvent);

	IRealTimeSystemEventsChannel ServerRealTimeSystemEventsChannel { get; }

	RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId);

	/// <summary>
	/// Overload adding an index number to pick among the channel's real-time camera channels.
	/// </summary>
	RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId, int num);

	IEnumerable<RealTimeCameraChannel> GetServerRealtimeCameraChannels();

	bool IsChannelActive(Guid channelId);
}

public interface IArchiveSearcher
{
	bool StartSearch(Guid channelId, DateTime time, CrossCameraTrackingStartSearchDirection direction, bool useArchive, SearchArea area);

	void StopSearch();

	PatternSearchResult FindByFramePart(FramePartLink framePartLink, IChannelTopology topology, IArchiveFramesService framesService);

	PatternSearchResult FindByPattern(IndexatorPattern pattern, IImageFrame frame, IChannelTopology topology);

	List<IFramePartResult> GetFrameParts(List<FramePartWithReqId> frameParts);
}

public interface IVersionInfo : Gardalor.IService
{
	Version Version { get; }
}

internal static class ColorConvertorNative
{
	/// <summary>
	/// Shared by all three imports, so each entry point is looked up in the same native library.
	/// </summary>
	private const string LibraryName = "McLibav";

	/// <summary>
	/// Passes the handle by reference so the native side can store the new convertor into it; the
	/// formats and sizes describe the source and destination frames, and the int result is defined
	/// by the native library.
	/// </summary>
	[DllImport(LibraryName, EntryPoint = "CreateColorConvertor", CallingConvention = CallingConvention.Cdecl)]
	public static extern int CreateColorConvertor(ref IntPtr convertor, FFmpegPixelFormat srcFormat, int srcWidth, int srcHeight, FFmpegPixelFormat dstFormat, int dstWidth, int dstHeight, SwsFlags flags);

	/// <summary>
	/// Source and destination are raw pointers with explicit byte sizes; the caller must pin or
	/// allocate that memory for the duration of the call.
	/// </summary>
	[DllImport(LibraryName, EntryPoint = "Convert", CallingConvention = CallingConvention.Cdecl)]
	public static extern int Convert(ref IntPtr convertor, IntPtr source, uint sourceSize, IntPtr destination, uint destinationSize);

	/// <summary>
	/// Takes the handle by reference as well, so the native side can clear it when freeing.
	/// </summary>
	[DllImport(LibraryName, EntryPoint = "FreeColorConvertor", CallingConvention = CallingConvention.Cdecl)]
	public static extern int FreeColorConvertor(ref IntPtr convertor);
}

public interface IVideoArchivePlayer : IDisposable
{
	void FindVideoFrame(DateTime findTime);

	/// <summary>
	/// Only the first five arguments are required; when omitted, startTime is null, the three force
	/// and one-frame flags are false, and searchType is Nearest.
	/// </summary>
	void Play(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxBufferedFrames, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false, SearchTypes searchType = SearchTypes.Nearest);

	bool IsPlaying { get; }

	void RequestNextFrames(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxSequentialCommands, int maxBufferedFrames, SearchTypes searchType = SearchTypes.Nearest, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false);

	bool IsBuffering { get; }

	/// <summary>
	/// Unlike Play, takes a timeout in milliseconds and a group id and returns the frames as a
	/// cursor.
	/// </summary>
	IArchiveCursor GetNextFrames(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxBufferedFrames, int timeoutMs, Guid groupId, SearchTypes searchType = SearchTypes.Nearest, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false);

	void Stop();

	bool IsAtEnd { get; }

	void FindFragments(DateTime fromTime, DateTime toTime);
}

public interface IPlanScheduler
{
	void Initialize(List<Plan> planList);

	/// <summary>
	/// Results are keyed by plan Guid, so a SortedList holds at most one time per plan and orders
	/// entries by Guid rather than by time.
	/// </summary>
	SortedList<Guid, DateTime> GetNextRunTimes(List<Tuple<Guid, DateTime>> plans);

	SortedList<Guid, TimeSpan> GetRemainingTimes(Guid planId, DateTime time);
}


/// <summary>
/// Inherits IFrameReference, which itself inherits IDisposable, IReferencedData, IVideoFrame2 and
/// IFrameInfo, so a frame also offers Acquire and Reassign.
/// </summary>
public interface IVideoFrame : IDisposable, Gardalor.IReferencedData, IVideoFrame2, IFrameReference, IFrameInfo
{
	Gardalor.IUnsafeBytes GetUnsafeBytes();

	Bitmap ToBitmap();

	IVideoFrame Clone2();
}

internal interface IServiceResolver : IServiceLocator2
{
	/// <summary>
	/// The generic argument sets the returned type while the Type argument names the registration
	/// to look up, so the two can differ.
	/// </summary>
	T ResolveService<T>(Type serviceType);

	IEnumerable<T> ResolveServices<T>(Type serviceType);
}



public interface IExternalSystemRegistry : Gardalor.IService
{
	void SetSystemName(Guid systemId, string name);

	void RegisterFaceProviderFactory(Guid systemId, IExternalFaceProviderFactory factory);

	void RegisterSettingsControlFactory(Guid systemId, IExternalSystemSettingsControlFactory factory);
}

public interface IFrameReference : IDisposable, Gardalor.IReferencedData, IVideoFrame2, IFrameInfo
{
	bool IsShared { get; }

	/// <summary>
	/// Acquire and Reassign each return a new IFrameReference, so the result can be a different
	/// object from the one called.
	/// </summary>
	IFrameReference Acquire();

	bool IsOwnedBy(IFrameDisplay display);

	IFrameReference Reassign(IFrameTransformPipeline pipeline);
}
