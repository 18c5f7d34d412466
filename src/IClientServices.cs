/*
 * Service that hands out other service objects through parameterless getters. The return type, not
 * the method name, defines what a caller receives. For example, GetMobileService yields an
 * IBitmapFactory and GetMapService yields an IResultProvider.
 */
using Gardalor;

public interface IClientServices : IService
{
    IApplicationContext GetApplicationContext();
    IArchiveAccess GetArchiveService();
    ITimestampedSetter GetAlarmService();
    ISharedBufferProvider GetUserService();
    IDispatcherTimerScheduler GetChannelService();
    IIdentifiable GetLicenseService();
    /// <summary>
    /// Unlike the getters, this takes credentials in an AuthInfo and returns an
    /// ActiveDirectoryService.
    /// </summary>
    ActiveDirectoryService Authenticate(AuthInfo authInfo);
    INetworkAdapterService GetNotificationService();
    IFrameStreamFactory GetSettingsService();
    IDriveHardwareService GetDiagnosticsService();
    IPermissionChecker GetReportService();
    IResultProvider GetMapService();
    IServiceControlManager GetWindowsServiceManager();
    ProcessLauncher GetProcessLauncher();
    INetworkDriveManager GetStorageService();
    IBufferProvider GetTimeService();
    IInitializable GetFrameService();
    IVersionStatus GetTrackingService();
    IVersionInfo GetScheduleService();
    IBitmapFactory GetMobileService();
    IFileArchiver GetExportService();
    IPlatformInfoProvider GetHealthService();
}
