/*
 * Central hub that hands out the host's service interfaces through getters that take no
 * parameters, apart from one. Several interface types are returned by more than one getter:
 * IDispatcherTimerScheduler by three, and IVersionedComponent and IBufferManagerProvider by two
 * each.
 */
using Gardalor;

public interface IServiceFactoryHub : Gardalor.IService
{
	IEnvironmentInfo GetEnvironmentInfo();
	IServerComponents GetStorageService();
	ITimestampedLogSink GetLogSink();
	IConfigProvider GetConfigProvider();
	IDispatcherTimerScheduler GetChannelDiagnostics();
	IEntityRemover GetArchiveSettings();
	/// <summary>
	/// The only getter that needs input: it takes authentication info and returns an Active
	/// Directory authenticator.
	/// </summary>
	IActiveDirectoryAuthenticator GetLicenseInfo(Gardalor.AuthInfo authInfo);
	INetworkAdapterQuery GetDeviceCatalog();
	IStreamWriterFactory GetStreamWriterFactory();
	IDriveMonitor GetDriveMonitor();
	IPermissionChecker GetServerHealth();
	ISettingsHolder GetNetworkSettings();
	IServiceControlManager GetExportSettings();
	IProcessLauncher GetUpdateChecker();
	INetworkDriveManager GetArchiveRecorder();
	IBufferManagerProvider GetLicenseMonitor();
	ILifecycleHandler GetLifecycleHandler();
	IHubComponent GetHubComponent();
	IVersionedComponent GetUserDirectory();
	IBitmapFactory GetAlarmService();
	IFileArchiver GetReportService();
	IPlatformInfoProvider GetDiagnosticsService();
	IMemoryDumpWriter GetDiagnostics();
	IDispatcherTimerScheduler GetTimerScheduler();
	IDispatcherTimerScheduler GetDispatcherTimerScheduler();
	INetworkInterfaceMonitor GetInterfaceMonitor();
	Gardalor.IServiceStatusProvider GetEventJournal();
	IVersionedComponent GetCommonConfigReader();
	IBufferManagerProvider GetBufferManagerProvider();
}
