using System;
using Gardalor;

/// <summary>
/// The server-wide component hub that ApplicationHost resolves as CoreServices: each getter hands out
/// the component registered in the container under the type it returns.
/// </summary>
internal class ServiceFactoryHub : IServiceFactoryHub
{
	private readonly IScopeFactory _scopeFactory;

	public ServiceFactoryHub(IScopeFactory scopeFactory)
	{
		_scopeFactory = scopeFactory;
	}

	public IEnvironmentInfo GetEnvironmentInfo() => Resolve<IEnvironmentInfo>();
	public IServerComponents GetStorageService() => Resolve<IServerComponents>();
	public ITimestampedLogSink GetLogSink() => Resolve<ITimestampedLogSink>();
	public IConfigProvider GetConfigProvider() => Resolve<IConfigProvider>();
	public IDispatcherTimerScheduler GetChannelDiagnostics() => Resolve<IDispatcherTimerScheduler>();
	public IEntityRemover GetArchiveSettings() => Resolve<IEntityRemover>();
	public IActiveDirectoryAuthenticator GetLicenseInfo(Gardalor.AuthInfo authInfo) => Resolve<IActiveDirectoryAuthenticator>();
	public INetworkAdapterQuery GetDeviceCatalog() => Resolve<INetworkAdapterQuery>();
	public IStreamWriterFactory GetStreamWriterFactory() => Resolve<IStreamWriterFactory>();
	public IDriveMonitor GetDriveMonitor() => Resolve<IDriveMonitor>();
	public IPermissionChecker GetServerHealth() => Resolve<IPermissionChecker>();
	public ISettingsHolder GetNetworkSettings() => Resolve<ISettingsHolder>();
	public IServiceControlManager GetExportSettings() => Resolve<IServiceControlManager>();
	public IProcessLauncher GetUpdateChecker() => Resolve<IProcessLauncher>();
	public INetworkDriveManager GetArchiveRecorder() => Resolve<INetworkDriveManager>();
	public IBufferManagerProvider GetLicenseMonitor() => Resolve<IBufferManagerProvider>();
	public ILifecycleHandler GetLifecycleHandler() => Resolve<ILifecycleHandler>();
	public IHubComponent GetHubComponent() => Resolve<IHubComponent>();
	public IVersionedComponent GetUserDirectory() => Resolve<IVersionedComponent>();
	public IBitmapFactory GetAlarmService() => Resolve<IBitmapFactory>();
	public IFileArchiver GetReportService() => Resolve<IFileArchiver>();
	public IPlatformInfoProvider GetDiagnosticsService() => Resolve<IPlatformInfoProvider>();
	public IMemoryDumpWriter GetDiagnostics() => Resolve<IMemoryDumpWriter>();
	public IDispatcherTimerScheduler GetTimerScheduler() => Resolve<IDispatcherTimerScheduler>();
	public IDispatcherTimerScheduler GetDispatcherTimerScheduler() => Resolve<IDispatcherTimerScheduler>();
	public IVersionedComponent GetCommonConfigReader() => Resolve<IVersionedComponent>();
	public IBufferManagerProvider GetBufferManagerProvider() => Resolve<IBufferManagerProvider>();
	public INetworkInterfaceMonitor GetInterfaceMonitor() => Resolve<INetworkInterfaceMonitor>();
	public Gardalor.IServiceStatusProvider GetEventJournal() => Resolve<Gardalor.IServiceStatusProvider>();

	private T Resolve<T>()
	{
		return (T)_scopeFactory.Resolve(typeof(T));
	}
}
