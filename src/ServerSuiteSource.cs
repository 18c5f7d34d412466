/*
 * Declares contracts that server components are written against, with no implementations: frame
 * and audio payloads, archive reading and frame loading, messenger bot and bot account services,
 * remote control of a client monitor, request validation, plugins, push notifications and periodic
 * tasks. It also declares one delegate and one result struct. Many contracts extend
 * Gardalor.IService, and several also extend IDisposable, so whoever owns an instance must dispose
 * it. Changing any signature here breaks every implementer and caller of that contract.
 */
using Autofac.Core;
using MailKit.Net.Smtp;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Collections.Concurrent;
using Gardalor;
using Gardalor.CloudIntegration;
using Gardalor.RealTimeFrameProviding;
using Gardalor.ClientServer;
using log4net;
using System.Net.Mime;
using Gardalor.ClientServer.Messenger;
using Gardalor.Config;
using Gardalor.Archiving;
using Gardalor.Archiving.MsgpackStructures;
using System.Diagnostics;
using Gardalor.Exceptions;
using Gardalor.Sound;
using Gardalor.Plugins;
using Gardalor.Rest;
using Gardalor.Util;
using Gardalor.ClientServer.RemoteClientControl;
using Gardalor.ServerUpdate;
using Gardalor.ClientServer.RestHandlers;
using Gardalor.Arp;
using Gardalor.Util.Memory;
using Gardalor.Analysis;
using Gardalor.Analysis.FaceRecognition;
using Gardalor.Analysis.LicensePlatesRecognition;
using Gardalor.Analysis.LicensePlatesRecognition.CourtReferats;
using Gardalor.Analysis.CrossCameraTracking;
using Gardalor.ClientServer.Analysis.Search.EventSearchConditions;
using Gardalor.Authorization;
using Gardalor.MobilePush;

/// <summary>
/// A frame payload that is disposable and reference-tracked through IReferencedData. The holder
/// must dispose it when finished. Pixel bytes and header bytes come from separate methods, so a
/// consumer that needs both makes two calls.
/// </summary>
public interface IFrameData : IDisposable, IReferencedData, IFrameInfo
{
    int Width { get; }

    int Height { get; }

    byte[] GetPixelData();

    byte[] GetHeaderData();

    FrameId Id { get; }

    ImageData GetImage();

    VideoRequiredTypes RequiredTypes { get; }
}

public interface IChannelDescriptorProvider
{
    ChannelDescriptor GetChannelDescriptor();
}


public interface IDataSourceProvider
{
    ITrafficCounters GetDataSource();
}

public interface IBuildInfo
{
    string GetProductName();

    Version GetBuildVersion();
}

/// <summary>
/// Start and stop are asynchronous. IsNotificationsEnabled is a synchronous read that callers can
/// check before SendNotificationAsync. A configuration change hands the bot the whole CommonConfig
/// rather than a diff.
/// </summary>
public interface IMessengerBot : Gardalor.IService
{
    bool IsNotificationsEnabled { get; }

    System.Threading.Tasks.Task StartBotAsync();
    System.Threading.Tasks.Task StopBotAsync();
    System.Threading.Tasks.Task SendNotificationAsync(Gardalor.MessengerBotIntegration.DataTransferObject.Notification notification);

    System.Threading.Tasks.Task NotifyConfigChangedAsync(Gardalor.Config.CommonConfig config);
}




/// <summary>
/// Has no access modifier, so it is internal to its assembly. Because it extends IArchiveNavigator
/// and IDisposable, a recording controller is also an archive navigator and owns resources.
/// </summary>
interface IRecordingControl : IDisposable, IArchiveNavigator
{
    bool IsRecording();
    /// <summary>
    /// The speed is optional. A null value leaves the speed unspecified, and the implementation
    /// decides what that means.
    /// </summary>
    void StartRecording(double? speed = null);
    void StopRecording();
    bool IsPaused();
    bool CanResume();
}

public interface IServerInfoProvider
{
    /// <summary>
    /// The extended info is resolved for a specific host string, while GetServerInfo takes no
    /// arguments.
    /// </summary>
    Gardalor.ClientServer.ServerInfoEx GetServerInfoEx(string host);
    Gardalor.ClientServer.ServerInfo GetServerInfo();
}


/// <summary>
/// Every operation is asynchronous and reports its outcome in a result object rather than a plain
/// return value. Most take an AccountCredential, and system-scoped calls also take a systemToken
/// Guid.
/// </summary>
public interface IBotRegistrationService : Gardalor.IService
{
    System.Threading.Tasks.Task<BotServiceResult> CheckAccountAsync(Gardalor.MessengerBotIntegrationDTO.AccountCredential credential);
    System.Threading.Tasks.Task<BotServiceResult> GetAccountAsync(Gardalor.MessengerBotIntegrationDTO.AccountCredential credential, Guid systemToken);
    System.Threading.Tasks.Task<Gardalor.MessengerBotIntegration.Responses.BotServiceResponse<Gardalor.MessengerBotIntegration.DataTransferObject.BotServiceLicenceParameters>> GetLicenceParameters(Gardalor.MessengerBotIntegrationDTO.AccountCredential credential, string licenceKey);
    /// <summary>
    /// This overload differs from the one above only by the extra systemToken.
    /// </summary>
    System.Threading.Tasks.Task<Gardalor.MessengerBotIntegration.Responses.BotServiceResponse<Gardalor.MessengerBotIntegration.DataTransferObject.BotServiceLicenceParameters>> GetLicenceParameters(Gardalor.MessengerBotIntegrationDTO.AccountCredential credential, string licenceKey, Guid systemToken);
    System.Threading.Tasks.Task<BotServiceResult> UnlinkAccountAsync(Gardalor.MessengerBotIntegrationDTO.AccountCredential credential, Guid systemToken);
    System.Threading.Tasks.Task<BotServiceResult> SendEmailConfirmationAsync(Gardalor.MessengerBotIntegrationDTO.AccountCredential credential, Gardalor.MessengerBotIntegration.DataTransferObject.EmailParameters emailParameters);
    System.Threading.Tasks.Task<BotServiceResult> VerifyConfirmationCodeAsync(string code, Gardalor.MessengerBotIntegration.ConfirmationCodeType codeType);
    /// <summary>
    /// The code type is an int here, while VerifyConfirmationCodeAsync takes the
    /// ConfirmationCodeType enum. Callers must pass a matching numeric value.
    /// </summary>
    System.Threading.Tasks.Task<BotServiceResult> RequestCodeAsync(string login, int codeType);
    System.Threading.Tasks.Task<BotServiceResult> GetUserByIdAsync(Gardalor.MessengerBotIntegrationDTO.AccountCredential credential, int userId);
    System.Threading.Tasks.Task<BotServiceResult> RegisterUserAsync(Gardalor.MessengerBotIntegrationDTO.AccountCredential credentials, Guid systemToken, Gardalor.Config.BotUser user);
    System.Threading.Tasks.Task<Gardalor.MessengerBotIntegration.Responses.BotServiceResponse<IEnumerable<Gardalor.Config.BotUser>>> GetRegisteredUsersAsync(Gardalor.MessengerBotIntegrationDTO.AccountCredential credentials, Guid systemToken);
    System.Threading.Tasks.Task<BotServiceResult> UpdateUserAsync(Gardalor.MessengerBotIntegrationDTO.AccountCredential credentials, Guid systemToken, Gardalor.Config.BotUser user);
    /// <summary>
    /// A user is removed by its Guid, whereas register, update and invite pass the whole BotUser.
    /// </summary>
    System.Threading.Tasks.Task<BotServiceResult> RemoveUserAsync(Gardalor.MessengerBotIntegrationDTO.AccountCredential credential, Guid systemToken, Guid userId);
    System.Threading.Tasks.Task<BotServiceResult> SendInviteAsync(Gardalor.MessengerBotIntegrationDTO.AccountCredential credentials, Guid systemToken, Gardalor.Config.BotUser user);
}

public interface IArchiveReaderFactory
{
    /// <summary>
    /// The readOnly flag is passed through to the reader the factory creates for the given archive
    /// item.
    /// </summary>
    Gardalor.NewArchive.IMediaReader<ArchiveItem> CreateMediaReader(ArchiveItem item, bool readOnly);
    ArchiveInfo2 GetArchiveInfo();
}

public interface IArchiveLoader
{
    void LoadArchive();
    void UnloadAchive();
}

/// <summary>
/// Combines IService with IDisposable, so the provider's lifetime must be managed explicitly.
/// </summary>
public interface IStateSnapshotProvider : Gardalor.IService, IDisposable
{
    IStateSnapshot GetStateSnapshot();
}

public interface IRealTimeChannelService : Gardalor.IService
{
    /// <summary>
    /// The lookup takes AuthInfo alongside the channel id, so the channel returned depends on the
    /// caller's authorization as well as the channel.
    /// </summary>
    RealTimeCameraChannel GetRtChannel(Guid channelId, AuthInfo authInfo);
}

/// <summary>
/// Describes an audio payload by sample rate, frame size, channel count, bit depth and WaveFormat,
/// with raw bytes in Samples. Like IFrameData, it is disposable and reference-tracked.
/// </summary>
public interface IAudioData : IDisposable, IReferencedData, IFrameInfo
{
    int SampleRate { get; }

    int FrameSize { get; }

    int Channels { get; }

    int BitDepth { get; }

    WaveFormat Format { get; }

    byte[] Samples { get; }

    double GetDuration();
}

public interface IRestClient
{
    /// <summary>
    /// The generic constraint limits registrable handlers to IRequestProcessor types. FindHandler
    /// is constrained to ICommand types.
    /// </summary>
    void RegisterHandler<T>() where T : IRequestProcessor;
    void UnregisterHandler(IRegistrationHandle handle);
    void FindHandler<T>(string name) where T : ICommand;
}

public interface IFrameMetadata
{
    Guid Id { get; }

    Guid ChannelId { get; }

    DateTime Timestamp { get; }

    /// <summary>
    /// Position uses the WPF System.Windows.Rect type, so implementers need a reference to the WPF
    /// base assemblies.
    /// </summary>
    System.Windows.Rect Position { get; }

    FramePartLink LinkInfo { get; }
}


/// <summary>
/// Internal to its assembly. Plugins are loaded by type, constrained to Gardalor.IPlugin, and
/// unloaded by handle.
/// </summary>
interface IPluginHost
{
    void LoadPlugin<T>() where T : Gardalor.IPlugin;
    void UnloadPlugin(IRegistrationHandle handle);
}

public interface IMobilePushService : Gardalor.IService, IDisposable
{
    void SendPushMessage(MobilePushRunnableMessage message);
    void SendPushMessages(List<MobilePushRunnableMessage> messages);
    /// <summary>
    /// Registration, unregistration and the registered check each report success as a bool rather
    /// than throwing.
    /// </summary>
    bool RegisterDevice(MobilePushDeviceInfo device);
    bool UnregisterDevice(MobilePushDeviceInfo device);
    bool IsDeviceRegistered(MobilePushDeviceInfo device);
}

/// <summary>
/// Both the enabled flag and the interval are settable, independently of StartTask and StopTask.
/// </summary>
public interface IPeriodicTask
{
    bool IsEnabled { get; set; }

    TimeSpan Interval { get; set; }

    void StartTask();

    void StopTask();
}


public interface IPluginLicenseRegistry : Gardalor.IService
{
    /// <summary>
    /// Controllers are keyed by plugin Guid. TryGetLicenseController follows the Try pattern, so
    /// callers test the bool before using the out value.
    /// </summary>
    void RegisterLicenseController(Guid pluginId, Gardalor.PluginsLicensing.IPluginLicenseController controller);
    Dictionary<Guid, Gardalor.PluginsLicensing.IPluginLicenseController> GetLicenseControllers();
    bool TryGetLicenseController(Guid pluginId, out Gardalor.PluginsLicensing.IPluginLicenseController controller);
}

public interface IActiveDirectoryAuthenticator
{
    System.DirectoryServices.DirectoryEntry DirectoryEntry { get; }
    Gardalor.ActiveDirectory.ActiveDirectoryUser ActiveDirectoryUserInfo { get; }

    /// <summary>
    /// Receives the configured users list and returns a Gardalor.Config.User chosen through the
    /// Active Directory group.
    /// </summary>
    Gardalor.Config.User AuthWithActiveDirectoryGroup(IList<Gardalor.Config.User> configUsersList);
}

/// <summary>
/// Drives a client's monitoring view remotely. Viewers are addressed by cell number within the
/// current grid. It also extends ILoggerHolder.
/// </summary>
public interface IRemoteClientControl : Gardalor.IService, ILoggerHolder
{
    void SetMouse(int x, int y, bool isLeftMouseButtonPressed, bool isRightMouseButtonPressed);
    void SetMessageOnMonitor(string message);
    void ClearMonitoringGrid();
    List<string> GetAvailableGrids();
    ViewInfo GetMonitoringViewInfo();
    /// <summary>
    /// Obsolete, so callers get a compiler warning. SetMonitoringViewInfo takes a ViewInfo instead
    /// of a GridInfo.
    /// </summary>
    [Obsolete]
    void SetMonitoringGridInfo(GridInfo gridInfo);
    void SetMonitoringViewInfo(ViewInfo viewInfo);
    ClientMonitorInfo GetClientMonitorInfo();
    void SetGrid(GridTypes gridType);
    void SetLocalView(Guid localViewId);
    void SetRealtimeViewer(int cellNumber, Guid channelId);
    /// <summary>
    /// A null startTime leaves the start position unspecified, and autoStartPlaying chooses whether
    /// playback begins immediately.
    /// </summary>
    void SetArchiveViewer(int cellNumber, Guid channelId, DateTime? startTime, double speed, bool autoStartPlaying);
    void RemoveViewer(int cellNumber);
    void AddNewMessageToMessenger(Message message);
    void ConfirmMessageInMessenger(Guid messageId, Guid receiverId);
    void SetGuardianMode(Guid channelId, bool isGuardianEnabled);
    void SetAutoSwitchView(Guid autoSwitchViewId);
}

public interface ICurrentUserService : Gardalor.IService
{
    Gardalor.Config.User CurrentUser { get; }
    void ApplyUserChange(ICredentials credentials);
}

public interface IResettable : Gardalor.IService, IDisposable
{
    /// <summary>
    /// Combines IService with IDisposable and exposes a single reset of internal state.
    /// </summary>
    void ResetState();
}

public interface ICounter
{
    int GetCount();
    void SetCount(int count);
}

/// <summary>
/// Mixes file-path operations, one with an async variant, with in-memory Zip and UnzipItems that
/// work on ZipHelper.ZipItem lists and byte arrays.
/// </summary>
public interface IFileArchiver
{
    void AddFilesToArchive(IEnumerable<string> filePaths, string archivePath);
    void ExtractFile(string archivePath, string destinationPath);
    System.Threading.Tasks.Task AddFilesToArchiveAsync(IEnumerable<string> filePaths, string archivePath);
    void ExtractFileToDirectory(string archivePath, string destinationDirectory);
    byte[] Zip(List<ZipHelper.ZipItem> zipItems);
    List<ZipHelper.ZipItem> UnzipItems(byte[] zippedBytes);
}

public interface IRawFramesProviderLocator
{
    IRawFramesProvider FindRawFramesProvider(Guid channelId);
}

/// <summary>
/// All three members are settable, so the channel state, raw event and category can change
/// independently.
/// </summary>
public interface IChannelEventState
{
    ChannelState ChannelState { get; set; }

    RawEvent RawEvent { get; set; }

    EventCategories EventCategory { get; set; }
}

public interface IConnectionHandle : IDisposable
{
    void Close();
}

public interface IStateHolder
{
    IStateItem GetState();

    void SetState(IStateItem state);
}


public interface IFrameChunkConverter
{
    /// <summary>
    /// Try pattern: the bool result tells whether the frame could be converted, and the chunk is
    /// only meaningful when it is true.
    /// </summary>
    bool TryConvert(RawFrameWrapper frame, out AudioChunk chunk);
}

public interface IMessageSender : Gardalor.IService
{
    void SendMessage(string message = "");
    void SendMessage(int code, string message = "");
}

public interface IReusableBufferProvider
{
    /// <summary>
    /// Hands out a ReusableArray&lt;byte&gt; buffer rather than a plain byte[].
    /// </summary>
    ReusableArray<byte> RentBuffer();
}

/// <summary>
/// Each operation is overloaded for special-event results and unified-log results. Merge combines
/// two results, and SearchEvents filters one result with the matching search parameters.
/// </summary>
public interface ISearchResultFilter
{
    FindSpecialEventsResult MergeResults(FindSpecialEventsResult first, FindSpecialEventsResult second);
    FindUnifiedLogEventsResult MergeResults(FindUnifiedLogEventsResult first, FindUnifiedLogEventsResult second);
    FindSpecialEventsResult SearchEvents(FindSpecialEventsResult result, Gardalor.Archiving.SpecialEventsSearchParams searchParams);
    FindUnifiedLogEventsResult SearchEvents(FindUnifiedLogEventsResult result, Gardalor.Archiving.UnifiedLogEventsSearchParams searchParams);
}

public interface IConfigUpdater
{
    /// <summary>
    /// Callers check NeedToUpdate before calling Update on the same CommonConfig instance.
    /// </summary>
    bool NeedToUpdate(Gardalor.Config.CommonConfig config);
    void Update(Gardalor.Config.CommonConfig config);
}

public interface INetworkAdapterProvider
{
    List<Gardalor.NetworkAdapterInfo> GetNetworkAdapters();
    System.Exception GetAdapterError(Gardalor.NetworkAdapterInfo adapter);
}


/// <summary>
/// The Validate methods return an Exception instead of throwing, so the caller decides whether to
/// throw, log or reply. The Can methods answer plain yes/no permission checks.
/// </summary>
public interface IRequestValidator : Gardalor.IService
{
    System.Exception ValidateProxyRequest(ProxyRequest request, ClientData clientData);
    System.Exception ValidateChannelCommandRequest(AuthInfo authInfo, ChannelCommand channelCommand, ClientData clientData);
    System.Exception ValidateProxyServerLiveStreamedRequest(ProxyServerStreamedRequest request, ClientData clientData);
    System.Exception ValidateDeviceArchiveFramesRequest(ProxyDeviceArchiveFramesRequest request, ClientData clientData);
    System.Exception ValidateDeviceArchiveFragmentsRequest(ProxyDeviceArchiveFragmentsRequest request, ClientData clientData);
    System.Exception ValidateCommonArchiveRequest(ServerRequest request, ClientData clientData);
    System.Exception ValidateInteractiveSearchRequest(InteractiveSearchRequest request, ClientData clientData);
    System.Exception ValidateConfigRequest(ServerRequest request, ClientData clientData);
    System.Exception ValidateGroupTrackingProcessStepRequest(Gardalor.Analysis.CrossCameraTracking.CrossCameraTrackingProcessStepRequest request, ClientData clientData);
    bool CanReceiveSound(ServerRequest request, ClientData clientData);
    bool CanGetRtVideo(Gardalor.Config.User user, Guid channelId, ClientData clientData);
    bool CanGetArchiveVideo(Gardalor.Config.UserGroup group, Guid channelId, ClientData clientData);
}


public interface IFrameLoader
{
    int LoadFrames(Gardalor.Archiving.FrameLink link, int offset, int framesNum, bool forward, bool isCanSkip, double speed, bool isOnlyI, out RawFrameWrapper[] frames, out Gardalor.Archiving.FrameLink[] linksReadArchiveDataHeader);

    Gardalor.Archiving.FrameLink FindNextLink(Gardalor.Archiving.FrameLink link, FrameTypes frameTypes, bool forward, bool isCanSkip);

    /// <summary>
    /// Takes the previously loaded frames and links alongside the new request, and reports a
    /// position through the out pos value.
    /// </summary>
    int LoadFramesWithDepends(Gardalor.Archiving.FrameLink link, int offset, int framesNum, bool forward, RawFrameWrapper[] prevFrames, Gardalor.Archiving.FrameLink[] prevLinks,
        bool isLoadOnlyI, out int pos, out RawFrameWrapper[] frames, out Gardalor.Archiving.FrameLink[] links);

    /// <summary>
    /// The direction is nullable, so the lookup can be called without a forward or backward
    /// preference.
    /// </summary>
    Gardalor.Archiving.FrameLink FindLink(Guid channelId, System.DateTime time, bool? forward, FrameTypes frameTypes);

    List<Gardalor.Archiving.FrameLink> GetLinks(Guid channelId, DateTime time, bool forward, int count, FrameTypes frameTypes);

    int GetVideoFragments(Guid channelId, DateTime from, DateTime to, int maxCount, out Gardalor.Archiving.VideoFragment[] fragments);
    long GetCurrentPosition();
}

public interface INullableTimeProvider
{
    /// <summary>
    /// The returned time is nullable, so callers must handle the case where no time is available.
    /// </summary>
    System.DateTime? GetTime();
}

public interface IClientLimitService : Gardalor.IService
{
    /// <summary>
    /// Asynchronously reports whether the user, connecting with the given client id, has reached
    /// the client connection limit.
    /// </summary>
    Task<bool> IsClientConnectionsLimitReachedAsync(Gardalor.Config.User user, Guid clientId);
}

public interface IProcessLauncher
{
    void StartProcess(System.Diagnostics.ProcessStartInfo startInfo);
    Process[] FindProcesses(ProcessFilter filter);
}

public interface ICameraStreamsService : Gardalor.IService, IDisposable
{
    List<CameraStreamsInfo> GetCameraStreams();
    void Refresh();
}

/// <summary>
/// The single bool argument carries the noArchive state.
/// </summary>
public delegate void ArchiveModeChangedHandler(bool noArchive);

public interface IArchiveQueueController
{
    ChangeArchiveQueueState GetQueueState();
    void SetQueueLength(int queueLength);
    void ClearQueue();
}

public interface IServerUpdateService : Gardalor.IService
{
    ServerUpdateInfo GetUpdateInfo();
}

/// <summary>
/// A mutable value type with public fields. Copying it copies the Dictionary and List references,
/// so copies share the same Labels, Colors and Items collections.
/// </summary>
public struct AnalysisResult
{
    public Gardalor.Analysis.PossibleClasses PossibleClasses;
    public bool IsValid;
    public Dictionary<int, string> Labels;
    public List<System.Drawing.Color> Colors;
    public List<ConnectionRecord> Items;
    public double Score;
}
