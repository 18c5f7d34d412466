/*
 * Service contract with twenty-two getters, each returning one collaborator interface, so a caller
 * holding this facade reaches alarms, messages, drives, buffers, versions, bitmap rendering and
 * more through it. Every getter is parameterless except GetUserUtility, which takes an
 * ActiveDirectoryUser and returns an IDirectoryUserProvider. The return type, not the getter name,
 * says what each call yields.
 */
using Gardalor;
using Gardalor.ActiveDirectory;

public interface IServerFacade : IService
{
	IUserInfo GetUserInfo();
	IDescriptorProvider GetProfileService();
	IAlarmSink GetAlarmSink();
	IEventHandlerFactory GetEventHandlerFactory();
	IDispatcherScheduler GetGridService();
	IMessageSink GetMessageSink();
	IDirectoryUserProvider GetUserUtility(ActiveDirectoryUser user);
	INetworkAdapterService GetNetworkAdapters();
	IStreamWrapperFactory GetStreamWrapperFactory();
	IDriveHardwareService GetLogService();
	ILevelChecker GetLevelChecker();
	IServiceLocator GetServiceLocator();
	IServiceStatusProvider GetLicenseKeyService();
	IProcessLauncher GetDiagnosticsService();
	IDriveProvider GetDriveProvider();
	IBufferManagerProvider GetBufferManagerProvider();
	IStartStoppable GetBackgroundService();
	IIndexReceiver GetPreviewService();
	IVersionInfo GetVersionInfo();
	IProductInfo GetPlaybackService();
	IBitmapRenderer GetBitmapRenderer();
	IWorkQueueFactory GetWorkQueueFactory();
}
