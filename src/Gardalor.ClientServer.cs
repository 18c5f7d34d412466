using System;
using System.Windows.Threading;
using Gardalor;

/// <summary>
/// Controls archive replication, both its lifecycle and the replicated payload; IsReplicationServer
/// chooses the role this node plays.
/// </summary>
public interface IReplicationService : IService
{
    byte[] Payload { get; set; }
    bool IsReplicationServer { get; set;}
    object ServerHandle { get; }
    void Start();
    void Stop();
    void Pause();
    void Resume();
    void Synchronize();
    void ReplicateNow();
    void FlushQueue();
    void Reset();
    bool IsReplicatedChannel(Guid configToken);
    /// <summary>
    /// Timers are made through the service at a dispatcher priority, so callbacks run on the
    /// dispatcher and not on a pool thread.
    /// </summary>
    IPeriodicTask CreateTimer(TimeSpan period, DispatcherPriority priority, EventHandler callback);
    void Shutdown();
}

/// <summary>
/// Opens and closes raw TCP sockets by address and port, so socket ownership can be kept in one
/// place.
/// </summary>
public interface ISocketConnector : IService
{
    System.Net.Sockets.Socket Connect(string address, int port);
    void CloseSocket(System.Net.Sockets.Socket socket);
}

public interface IClientSessionFactory : IService
{
    ViewBindingCollection CreateSession(ITimeRangeNavigator viewContext, ViewBindingCollection viewBindingCollection);
    AuthenticationResult Authenticate(AuthInfo authInfo, Gardalor.ClientServer.ServerUrls serverUrls);
    Gardalor.ConfigProviding.ISingleUserConfigProvider CreateSingleUserConfigProvider(Gardalor.ClientServer.ServerUrls serverUrls, AuthInfo authInfo);
}

/// <summary>
/// One channel stream's session, holding separate writers for the main and alternative archive
/// frame queues; disposing it ends the session.
/// </summary>
public interface IVideoChannelSession : IDisposable
{
    Guid ChannelId { get; }
    Guid StreamId { get; }
    IQueueWriter<Gardalor.RealTimeFrameProviding.FrameRef> AltArchVideoFrameQueue { get; }
    IQueueWriter<Gardalor.RealTimeFrameProviding.FrameRef> MainArchVideoFrameQueue { get; }
}

/// <summary>
/// Startup step keys; the values are compared as plain strings, so changing one breaks any stored
/// or remote match on the old text.
/// </summary>
public static class StartupStepNames
{
    public const string Reserving = "Reserving";
    public const string ApplyConfigs = "ApplyConfigs";
    public const string AutoUpdate = "AutoUpdate";
    public const string ArchiveActions = "ArchiveActions";
    public const string ArchiveServerSelects = "ArchiveServerSelects";
    public const string LicenseInstall = "LicenseInstall";
    public const string ServerUpdate = "ServerUpdate";
    /// <summary>
    /// Unlike the other keys, this value contains an underscore and differs from the constant's
    /// name.
    /// </summary>
    public const string ConfigStorageServer = "ConfigStorage_Server";
}

public interface IStringSettingsStore
{
    void SetValue(string applicationName, string applicationVersion);
    bool HasValue(string serverConfigDirectoryPath);
}

public interface IChannelEventState
{
    Gardalor.RealTimeFrameProviding.ChannelState ChannelState { get; set; }
    Gardalor.RealTimeFrameProviding.RawEvent RawEvent { get; set; }
    Gardalor.RealTimeFrameProviding.EventCategories EventCategory { get; set; }
}

public interface IServerAddressProvider : IService
{

    string Address { get; set; }
    string DisplayName { get; }
}

public interface ICameraController : IDisposable
{
    void Execute(Gardalor.RealTimeFrameProviding.CameraCommand command);
    event EventHandler<EventArg<Gardalor.RealTimeFrameProviding.RawEvent>> NewEvent;
}

/// <summary>
/// Returns false when a frame cannot be turned into a message, so callers must not use chunk in
/// that case.
/// </summary>
public interface IFrameConverter2
{
    bool TryConvert(Gardalor.RealTimeFrameProviding.RawFrameWrapper frame, out FrameMessage chunk);
}

public interface ICountProvider
{
    int Count { get; }
}

/// <summary>
/// Synchronous frame pull: autoLock picks the locking behaviour of the call, and the overload waits
/// up to the given number of milliseconds.
/// </summary>
public interface ISyncFrameDistributor : IDisposable
{
    IFrameMetadata GetFrame(bool autoLock = true);
    IFrameMetadata GetFrame(int millisecondsTimeout);
}

/// <summary>
/// Remote control of a client's monitoring screen: mouse input, grid and view layout, per-cell
/// viewers, messenger and guardian mode.
/// </summary>
public interface IRemoteClientController : IService, ILoggerService
{
    void SetMouse(int x, int y, bool isLeftMouseButtonPressed, bool isRightMouseButtonPressed);

    void SetMessageOnMonitor(string message);

    void ClearMonitoringGrid();

    System.Collections.Generic.List<string> GetAvailableGrids();

    Gardalor.ClientServer.RemoteClientControl.ViewInfo GetMonitoringViewInfo();

    /// <summary>
    /// Kept for existing callers; SetMonitoringViewInfo covers the layout.
    /// </summary>
    [System.Obsolete]
    void SetMonitoringGridInfo(Gardalor.ClientServer.RemoteClientControl.GridInfo gridInfo);

    void SetMonitoringViewInfo(Gardalor.ClientServer.RemoteClientControl.ViewInfo viewInfo);
    Gardalor.ClientServer.RemoteClientControl.ClientMonitorInfo GetClientMonitorInfo();

    void SetGrid(Gardalor.Config.GridTypes gridType);

    void SetLocalView(Guid localViewId);

    void SetRealtimeViewer(int cellNumber, Guid channelId);

    /// <summary>
    /// startTime is nullable, so a null value gives no start position; speed and autoStartPlaying
    /// set the playback state.
    /// </summary>
    void SetArchiveViewer(int cellNumber, Guid channelId, DateTime? startTime, double speed, bool autoStartPlaying);

    void RemoveViewer(int cellNumber);

    void AddNewMessageToMessenger(Gardalor.ClientServer.Messenger.Message message);
    void ConfirmMessageInMessenger(Guid messageId, Guid receiverId);

    void SetGuardianMode(Guid channelId, bool isGuardianEnabled);
}

public interface IWindowsServiceManager
{
    ILifecycleNotifier GetServiceName(IServiceName policyUpdate);
    System.ServiceProcess.ServiceControllerStatus GetServiceStatus(string serviceName);
}

/// <summary>
/// Holds the server state; writes are guarded through ServerStateAccess, and RunWithAccess runs the
/// callback under the given access.
/// </summary>
public interface IServerStateHolder : IService
{
    ServerStates ServerState { get; set; }
    Gardalor.ClientServer.ServerStateSaveable SavedState { get; }

    void Reset();
    void SetStateCode(int versionValue);
    void Activate();

    void SetAccess(ServerStateAccess writeBlock);

    void Deactivate();

    void RunWithAccess(ServerStateAccess writeBlock, Action newStateChanged);
}

public interface IConnectionHandle : IDisposable
{
    void Close();
}
