/*
 * Server-wide service registry in which each method returns one collaborator, covering connection
 * settings, workers, timers, status reporting, drives, access checks, networking, decoding,
 * versioning and bitmap creation. The Active Directory authenticator is the only getter taking an
 * argument, the caller's auth info. A companion interface reports API and protocol versions and a
 * build string.
 */
using Gardalor;

public interface IServerContext2 : IService
{
    IConnectionSettings GetConnectionSettings();
    IFrameCounterProvider GetFrameCounterProvider();
    IRecordingMetadata GetRecordingMetadata();
    IWorkerProvider GetWorkerProvider();
    IDispatcherTimerFactory GetDispatcherTimerFactory();
    IStatusReporter GetStatusReporter();
    IActiveDirectoryAuthenticator GetActiveDirectoryAuthenticator(AuthInfo authInfo);
    INetworkAdapterService GetNetworkAdapterService();
    IStreamDecoder GetStreamDecoder();
    IDriveMonitor GetDriveMonitor();
    IAccessChecker GetAccessChecker();
    IPersistentStateProvider GetPersistentStateProvider();
    IServiceManager GetServiceManager();
    IProcessLauncher GetProcessLauncher();
    IDriveProvider GetDriveProvider();
    IBufferManagerProvider GetBufferManagerProvider();
    IServiceLifecycle GetServiceLifecycle();
    IProgressListener GetProgressListener();
    IApiVersionInfo GetApiVersionInfo();
    IVersionInfo GetVersionInfo();
    IBitmapFactory GetBitmapFactory();
}

/// <summary>
/// Versions are System.Version values, so they compare component by component.
/// </summary>
public interface IApiVersionInfo
{
    System.Version GetApiVersion();
    System.Version GetProtocolVersion();
    string GetBuildString();
}
