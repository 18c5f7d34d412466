using Gardalor;

/// <summary>
/// A single entry point that hands out each system subsystem through its own getter.
/// </summary>
public interface ISystemServices : IService
{
    IDeviceInfo GetDeviceInfo();

    StatusReporter GetStatusReporter();

    ITimeSynchronizer GetTimeSynchronizer();

    StreamController GetStreamController();

    /// <summary>
    /// Despite the name, this returns the dispatcher scheduler used to deliver notifications.
    /// </summary>
    IDispatcherScheduler GetNotificationSink();

    StorageMonitor GetStorageMonitor();

    /// <summary>
    /// This is the only getter that takes an argument: the directory user to describe.
    /// </summary>
    IDirectoryUserInfo GetDirectoryUserInfo(Gardalor.ActiveDirectory.ActiveDirectoryUser user);

    INetworkAdapterManager GetNetworkAdapterManager();

    ISecurityPolicy GetSecurityPolicy();

    IPowerController GetPowerController();

    IAccessChecker GetAccessChecker();

    AlarmManager GetAlarmManager();

    TimeSource GetTimeSource();

    /// <summary>
    /// Despite the name, this returns a process launcher.
    /// </summary>
    IProcessLauncher GetFileWatcher();

    IDriveProvider GetDriveProvider();

    /// <summary>
    /// Despite the name, this returns a buffer manager provider.
    /// </summary>
    IBufferManagerProvider GetPrinterService();

    IWorkerControl GetWorkerControl();

    SystemSettings GetSystemSettings();

    ISystemVersionInfo GetVersionInfo();

    /// <summary>
    /// Despite the name, this returns a version provider.
    /// </summary>
    IVersionProvider GetHardwareInfo();

    IFrameImageFactory GetImageFactory();
}
