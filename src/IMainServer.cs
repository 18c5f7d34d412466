/*
 * A service that offers a Login taking AuthInfo and one getter for each server sub-component. The
 * return type identifies each result: GetCameraList, for example, yields an IAccountInfo, and
 * GetNetworkSettings yields an IConfigProvider.
 */
using Gardalor;

public interface IMainServer : IService
{
    IAccountInfo GetCameraList();
    IStatusProvider GetArchiveList();
    ITimestampSink GetEventList();
    ILayoutStore GetLayoutList();
    IDispatcherTimerFactory GetUserList();
    IMessageSink GetServerList();
    IActiveDirectoryAuthenticator Login(AuthInfo authInfo);
    INetworkInfoProvider GetSystemInfo();
    IStreamAnalyzer GetLicenseStatus();
    IDriveHardwareMonitor GetStorageStatus();
    IPermissionChecker GetTimeSettings();
    IConfigProvider GetNetworkSettings();
    IServiceController GetServiceController();
    IProcessLauncher GetProcessLauncher();
    IDriveProvider GetNotificationSettings();
    IBufferProvider GetBufferProvider();
    IProcessControl GetPlaybackSettings();
    IPositionReceiver GetMaintenanceStatus();
    IVersionInfo GetAlertRules();
    IVersionedInfo GetLayoutDefaults();
    IAuditLog GetAuditLog();
}
