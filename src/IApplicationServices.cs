/*
 * Service accessor interface extending Gardalor.IService, with one getter per service interface.
 * Of its twenty-one methods, twenty take no arguments and each returns a single interface
 * instance. A caller should choose a getter by its return type, which is the only contract the
 * signatures fix; for example, GetStatusSink yields an IDateTimeSink.
 */
using System.ServiceModel;
using Gardalor.SelfDiagnostics.Issues;
using Gardalor.SelfDiagnostics;
using Ionic.Zlib;
using Gardalor;
using Gardalor.Config;
using Gardalor.ActiveDirectory;
using Gardalor.ClientServer;

public interface IApplicationServices : Gardalor.IService
{
    IServerInfo GetUserService();
    ISettingsProvider2 GetStorageService();
    IDateTimeSink GetStatusSink();
    IArchiveProvider GetNotificationService();
    ITimerScheduler GetConfigurationService();
    IStringSink GetLogSink();
    /// <summary>
    /// The only accessor that takes an argument; it maps an ActiveDirectoryUser to an
    /// IDirectoryUserSource.
    /// </summary>
    IDirectoryUserSource GetDirectoryAccount( ActiveDirectoryUser user );
    INetworkAdapterProvider GetLicenseService();
    IPayloadWriterFactory GetAuthorizationService();
    IDriveHardwareService GetMediaService();
    IIndexedValueValidator GetValueValidator();
    IPlaybackService GetPlaybackService();
    IServiceControllerAccess GetServiceControlAccess();
    IProcessLauncher GetCameraService();
    IDriveProvider GetDriveProvider();
    IBufferManagerProvider GetBufferManagerProvider();
    IStartStoppable GetLifecycleController();
    IIntValueSink GetFrameProcessor();
    IVersionInfo GetVersionInfo();
    IVersionedComponent GetDetectionService();
    IBitmapFactory GetBitmapFactory();
}
