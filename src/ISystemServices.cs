/*
 * Service aggregate with one getter for each system component, ranging from device info and status
 * reporting to drives, buffers, versions and image creation.
 */
using Gardalor;

public interface ISystemServices : IService
{
    IDeviceInfo GetDeviceInfo();

    StatusReporter GetStatusReporter();

    ITimeSynchronizer GetTimeSynchronizer();

    StreamController GetStreamController();

    /// <summary>
    /// The dispatcher scheduler used to deliver notifications.
    /// </summary>
    IDispatcherScheduler GetDispatcherScheduler();

    StorageMonitor GetStorageMonitor();

    /// <summary>
    /// Unlike the other getters, this one takes an argument: the directory user to describe.
    /// </summary>
    IDirectoryUserInfo GetDirectoryUserInfo(Gardalor.ActiveDirectory.ActiveDirectoryUser user);

    INetworkAdapterManager GetNetworkAdapterManager();

    ISecurityPolicy GetSecurityPolicy();

    IPowerController GetPowerController();

    IAccessChecker GetAccessChecker();

    AlarmManager GetAlarmManager();

    TimeSource GetTimeSource();

    IProcessLauncher GetProcessLauncher();

    IDriveProvider GetDriveProvider();

    IBufferManagerProvider GetBufferManagerProvider();

    IWorkerControl GetWorkerControl();

    SystemSettings GetSystemSettings();

    ISystemVersionInfo GetVersionInfo();

    IVersionProvider GetVersionProvider();

    /// <summary>
    /// Returns the factory that builds Bitmaps from raw bytes and a stride.
    /// </summary>
    IFrameImageFactory GetImageFactory();
}
