/*
 * Declares service contracts for the client–server layer: replication control, socket connection,
 * client sessions and authentication, settings storage, channel event state, camera control, frame
 * conversion and Windows service queries. These interfaces only fix signatures, so callers depend
 * on these shapes rather than on concrete classes.
 */
using System;
using System.Windows.Threading;
using Gardalor;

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
    /// Takes a DispatcherPriority, so the callback is tied to a WPF dispatcher at that priority
    /// rather than to a plain thread timer.
    /// </summary>
    IPeriodicTask CreateTimer(TimeSpan period, DispatcherPriority priority, EventHandler callback);
    void Shutdown();
}

public interface ISocketConnector : IService
{
    System.Net.Sockets.Socket Connect(string address, int port);
    /// <summary>
    /// Takes the Socket that Connect returns, so a connection is opened and closed through the same
    /// service.
    /// </summary>
    void CloseSocket(System.Net.Sockets.Socket socket);
}

public interface IClientSessionFactory : IService
{
    ViewBindingCollection CreateSession(ITimeRangeNavigator viewContext, ViewBindingCollection viewBindingCollection);
    AuthenticationResult Authenticate(AuthInfo authInfo, Gardalor.ClientServer.ServerUrls serverUrls);
    Gardalor.ConfigProviding.ISingleUserConfigProvider CreateSingleUserConfigProvider(Gardalor.ClientServer.ServerUrls serverUrls, AuthInfo authInfo);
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


public interface ICameraController : IDisposable
{
    void Execute(Gardalor.RealTimeFrameProviding.CameraCommand command);
    event EventHandler<EventArg<Gardalor.RealTimeFrameProviding.RawEvent>> NewEvent;
}

public interface IFrameConverter2
{
    /// <summary>
    /// Follows the Try pattern: it returns false instead of throwing when a frame cannot be
    /// converted, and the out chunk is then not meant to be used.
    /// </summary>
    bool TryConvert(Gardalor.RealTimeFrameProviding.RawFrameWrapper frame, out FrameMessage chunk);
}

public interface ICountProvider
{
    int Count { get; }
}



public interface IWindowsServiceManager
{
    ILifecycleNotifier GetServiceName(IServiceName policyUpdate);
    System.ServiceProcess.ServiceControllerStatus GetServiceStatus(string serviceName);
}


public interface IConnectionHandle : IDisposable
{
    void Close();
}
