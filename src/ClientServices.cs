/*
 * Declares client-side service contracts. They cover login and session refresh, Windows service
 * status, dispatcher timers, realtime channel lookup, asynchronous self-diagnostics, recording
 * control by initiator and priority, socket handling, camera stream listing, and a channel state
 * holder. Several of them extend IService.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Windows.Threading;
using Gardalor;
using ClientServer = Gardalor.ClientServer;
using Config = Gardalor.Config;
using RealTimeFrameProviding = Gardalor.RealTimeFrameProviding;
using SelfDiagnostics = Gardalor.SelfDiagnostics;

public interface ICredentialService : IService
{
    /// <summary>
    /// Takes a factory and returns one, so the caller should continue with the returned instance,
    /// which need not be the argument.
    /// </summary>
    IArchiveReceiverFactory RefreshSession(IItemRepository repository, IArchiveReceiverFactory receiverFactory);
    LoginResult LoginWithCredentials(AuthInfo authInfo, string password);
}


public interface IServiceManager
{
    IConnectionMonitor GetServiceInfo(ServiceQuery query);
    /// <summary>
    /// Returns the System.ServiceProcess status enum, such as Running, Stopped or StartPending, for
    /// a Windows service name.
    /// </summary>
    ServiceControllerStatus GetServiceStatus(string serviceName);
}

public interface IDispatcherTimerFactory
{
    /// <summary>
    /// The WPF DispatcherPriority orders the handler's ticks against other work queued on the same
    /// dispatcher.
    /// </summary>
    IPeriodicTask CreateTimer(TimeSpan interval, DispatcherPriority priority, EventHandler handler, ITimerController owner);
}

public interface IRealTimeChannelService : IService
{
    RealTimeFrameProviding.RealTimeCameraChannel GetRtChannel(Guid channelId, AuthInfo authInfo);
}

public interface ISelfDiagnosticsRunner : IDisposable
{
    /// <summary>
    /// Returns nothing, so any issues it finds are read separately through GetIssuesAsync.
    /// </summary>
    void RunDiagnostics(DiagnosticsOptions options);
    Task<List<SelfDiagnostics.SelfDiagnosticsIssue>> GetIssuesAsync();
}


public interface IVersionedService : IService
{
    Version ServiceVersion { get; }
}

public interface IRecordingScheduler
{
    /// <summary>
    /// Start and Stop take the same initiator, force and priority arguments, while SetPriority
    /// changes the priority on its own.
    /// </summary>
    void StartRecording(RecordInitiatorTypes initiator, bool force, int priority);
    void StopRecording(RecordInitiatorTypes initiator, bool force, int priority);
    void SetPriority(int priority);
    void Clear();
}

public interface ISocketFactory : IService
{
    Socket CreateSocket(string host, int port);
    void CloseSocket(Socket socket);
}

public interface ICameraStreamsService : IService, IDisposable
{
    List<ClientServer.CameraStreamsInfo> GetCameraStreams();
    void RefreshStreams();
}

public interface IChannelStatus
{
    RealTimeFrameProviding.ChannelState ChannelState { get; set; }
    RealTimeFrameProviding.EventCategories EventCategory { get; set; }
}
