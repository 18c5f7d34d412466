using Gardalor;

/// <summary>
/// One entry point that hands out client-side services. Each getter's return type is the contract
/// callers receive, whatever the method name suggests.
/// </summary>
public interface IClientServices : IService
{
    IApplicationContext GetApplicationContext();
    IArchiveAccess GetArchiveService();
    ITimestampedSetter GetAlarmService();
    ISharedBufferProvider GetUserService();
    IDispatcherDelayScheduler GetChannelService();
    IIdentifiable GetLicenseService();
    /// <summary>
    /// Unlike the getters, this call takes credentials and returns an object bound to them.
    /// </summary>
    ActiveDirectoryService Authenticate(AuthInfo authInfo);
    INetworkAdapterService GetNotificationService();
    IFrameStreamFactory GetSettingsService();
    IDriveHardwareService GetDiagnosticsService();
    IPermissionChecker GetReportService();
    IResultProvider GetMapService();
    IWindowsServiceManager GetWindowsServiceManager();
    ProcessLauncher GetProcessLauncher();
    IDriveManager GetStorageService();
    IBufferProvider GetTimeService();
    IInitializable GetFrameService();
    IVersionStatus GetTrackingService();
    IVersionInfo GetScheduleService();
    IBitmapFactory GetMobileService();
    IZipService GetExportService();
    IPlatformInfoProvider GetHealthService();
}
