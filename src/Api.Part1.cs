/*
 * Declares interface contracts only, with no implementation and no shared state. They cover
 * writing raw frames into an archive, creating archive players and navigators, checking and
 * applying a common configuration, queuing byte payloads, reading archive data, space figures and
 * events, scoping services and sessions, running an analyst, locating services, and listing
 * external systems. Behavior comes entirely from implementers, so the file fixes only method
 * shapes: which results come back through out parameters, which flags have default values, and
 * which values may be null.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Gardalor.Analysis;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.CloudIntegration;
using Gardalor.CloudIntegration.DataTransferObjects;
using Gardalor.Config;
using Gardalor.ExternalSystemSync;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

public interface IArchiveReader
{
	/// <summary>
	/// Returns a plain bool rather than a Task, so callers get the outcome synchronously; the
	/// overload below adds the byte count through an out parameter.
	/// </summary>
	bool TryWriteAsync(RawFrameWrapper frame);

	bool TryWriteAsync(RawFrameWrapper frame, out int bytesForWriting);
}

public interface IVideoArchivePlayerFactory
{
	/// <summary>
	/// Both factory methods take the same DVR flag, channel id and cache flag;
	/// CreateProviderForExpert also takes a place index and yields an IArchiveNavigator rather than
	/// a player.
	/// </summary>
	IVideoArchivePlayer Create(bool isDvr, Guid channelId, bool enableArchiveCache);

	IArchiveNavigator CreateProviderForExpert(bool isDvr, Guid channelId, int placeIndex, bool enableArchiveCache);
}

public interface IConfigUpdater
{
	/// <summary>
	/// Checking and updating are separate calls, and the contract does not tie Update to an earlier
	/// true result from NeedToUpdate.
	/// </summary>
	bool NeedToUpdate(CommonConfig config);

	void Update(CommonConfig config);
}




public interface IProductInfo : Gardalor.IService
{
	string ProductName { get; }
}


public interface IPayloadSender : IDisposable
{
	double GetQueueLoad();

	/// <summary>
	/// Offset and count select the slice of payload to send; copyBytesBeforeSend is false when
	/// omitted.
	/// </summary>
	bool Write(byte[] payload, int offset, int count, bool copyBytesBeforeSend = false);

	/// <summary>
	/// Overload taking a ReusableArray instead of an array plus offset and count.
	/// </summary>
	bool Write(Gardalor.ReusableArray<byte> payload);
}



/// <summary>
/// Extends ITimestampedItem, so every archive reader also carries that interface's members.
/// </summary>
public interface IArchiveReader2 : ITimestampedItem
{
	IFrameLoader FrameLoader { get; }

	ArchiveInfo2 GetFrameReader();

	bool HasArchiveAt(Guid channelId, DateTime time);

	IMediaReader<ArchiveItem> CreateMediaReader(ArchiveItem item);

	IFrameCursor CreateFrameCursor(IFrameQuery query, ArchiveItem item);

	/// <summary>
	/// Each search and find method returns an int and hands its matches back through an out list or
	/// link.
	/// </summary>
	int SearchFramePartLinks(List<Guid> channelIds, InteractiveSearchParams searchParams, ArchiveTypes archiveType, out List<FramePartLink> links);

	int FindFramePartLinks(List<Guid> channelIds, InteractiveSearchParams searchParams, ArchiveTypes archiveType, out List<FramePartLink> links);

	int FindFramePartLink(Guid channelId, Guid objectId, DateTime time, bool forward, bool exact, ArchiveTypes archiveType, out FramePartLink link);

	DateTime? GetLastFrameTime();

	long GetTotalBytes();

	bool TryGetServerInfo(bool refresh, ArchiveChannelType channelType, out ArchiveServerInfo serverInfo);

	long GetUsedSpace();

	long GetMaxSpace();

	long GetReservedSpace();

	int FindUnifiedLogEvents(FindUnifiedLogEventsOptions options, out List<IArchiveEventWithInitiator> events);

	int FindSpecialEvents(FindSpecialEventsOptions options, out List<IArchiveEvent> events);

	/// <summary>
	/// Nullable flags: besides true and false, an implementer may report null for these three
	/// settings.
	/// </summary>
	bool? IsAudioEnabled { get; }

	bool? IsArchiveEnabled { get; }

	bool? IsOverwriteEnabled { get; }

	ArchiveTypes GetArchiveType();

	IArchiveStatistics Statistics { get; }
}

public interface IServiceScope : Gardalor.IService, IDisposable
{
	IServiceScope CreateChildScope();

	/// <summary>
	/// The generic parameter only constrains the context to IRequestContext; the result is an
	/// IRequestProcessor for every T.
	/// </summary>
	IRequestProcessor GetService<T>(T context) where T : IRequestContext;

	ICommand CreateSession(string name);

	ICommandResult SendCommand(Gardalor.ClientServer.WebSockets.CommandType commandType, ICommandPayload payload);
}

public interface IAnalystCommandProcessor
{
	Task StartAnalystAsync();

	Task StopAnalystAsync();

	Task<object> ProcessAnalystCommandAsync(PluginCommand pluginCommand);
}

public interface IServiceLocator : Gardalor.IService
{
	/// <summary>
	/// The return type, not the method name, fixes what each locator call hands back.
	/// </summary>
	IProcessEnvironment GetDataService();

	IProviderPair GetRecordingService();

	ITimeMarkService GetTimeMarkService();

	IDataSourceProvider2 GetPlaybackService();

	IDispatcherScheduler GetExportService();

	IMessageReceiver GetNotificationService();

	/// <summary>
	/// The only locator member that takes an argument.
	/// </summary>
	IActiveDirectoryAuthenticator GetActiveDirectoryAuthenticator(Gardalor.AuthInfo authInfo);

	INetworkInfoProvider GetCameraService();

	IArchiveStreamReader GetMonitorService();

	IDriveInspector GetLicenseService();

	IAccessChecker GetAccessChecker();

	IReportService GetReportService();

	IWindowsServiceController GetServiceController();

	IProcessLauncher GetStorageService();

	IDriveManager GetDriveManager();

	IBufferManagerProvider GetSecurityService();

	IRecordingControl2 GetControlService();

	IBuildVersionInfo GetPluginService();

	IBuildInfo GetSchedulerService();

	IBitmapFactory GetEventService();

	IFileArchiver GetFileArchiver();

	IPlatformInfoProvider GetAnalystService();
}

public interface IExternalSystemDirectory : Gardalor.IService
{
	IEnumerable<IExternalSystem> GetExternalSystems();

	IExternalFaceProviderFactory GetFaceProviderFactory(Guid systemId);

	IExternalSystemSettingsControlFactory GetSettingsControlFactory(Guid systemId);
}

public interface IClientSession
{
	ClientData CurrentSession { get; }

	void SendEvent(CoreEvent ev);

	string UserName { get; }

	Guid SessionId { get; }
}




