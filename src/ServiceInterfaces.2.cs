using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel.Channels;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI.Reports;
using Gardalor.Server;

public interface IServiceRegistry
{
    /// <summary>
    /// The constraints tie each implementation to its service type at compile time.
    /// </summary>
    void RegisterImplementation<TService, TImplementation>() where TService : IService where TImplementation : TService;

    void RegisterInstance<TService>(TService instance) where TService : IService;

    void RegisterWithOptions<TService, TImplementation>(HandlerRegistration registration) where TService : IService where TImplementation : TService;
}

/// <summary>
/// Describes a single registration; Key picks one of several registrations of the same service
/// type.
/// </summary>
public struct ServiceRegistrationInfo
{
    public Type ServiceType;

    public string Key;

    public bool IsSingleton;

    public bool IsLazy;
}

/// <summary>
/// Internal resolver; GetServices returns every registration of a type, not only one.
/// </summary>
internal interface IServiceResolver : IServiceLocator
{
    T GetService<T>(Type serviceType);

    IEnumerable<T> GetServices<T>(Type serviceType);
}

/// <summary>
/// Module lifecycle: Construct with the locator, then Run, then Release.
/// </summary>
public interface IAppModule
{
    void Construct(IServiceLocator serviceLocator);

    /// <summary>
    /// The notifier passed to Run is the one named for terminating the app.
    /// </summary>
    void Run(IStatusNotifier appTerminator);

    void Release();
}

public interface IStateResettable : IService
{
    void ResetState();
}

public interface IPlugin2 : IService, IDisposable
{
    void Initialize();

    string Name { get; }
}

/// <summary>
/// Components are restricted by type: processors implement IRequestProcessor and loaded handlers
/// implement ICommandHandler.
/// </summary>
public interface IComponentLoader
{
    void ConfigureComponent<TProcessor>() where TProcessor : IRequestProcessor;

    void ApplyOptions(HandlerRegistration registration);

    void LoadComponent<THandler>(string name) where THandler : ICommandHandler;
}

public interface IInstallationInfoProvider : IService
{
    InstallationTypes GetInstallationType();
}

public interface IDisplayNameProvider : IService
{
    string DisplayName { get; }
}

public interface IVersionInfo
{
    Version GetCurrentVersion();

    Version GetLatestVersion();

    string GetReleaseLabel();
}

public interface IReportProvider : IService
{
    IEnumerable<TReport> GetReports<TReport>() where TReport : IReport;

    TReport GetReport<TReport>(Type reportType) where TReport : IReport;
}

/// <summary>
/// Check IsConfigLoaded before resolving values, and dispose the resolver when finished.
/// </summary>
public interface IConfigResolver : IDisposable
{
    bool IsConfigLoaded();

    string ResolveConfigValue(string key);

    void NotifyConfigChanged(CommonConfig commonConfig);
}

/// <summary>
/// Accepts filters the queued messages that Handle is given.
/// </summary>
public interface IMessageHandler
{
    bool Accepts(IQueuedMessage message);

    void Handle(IQueuedMessage message);

    string Title { get; }

    string Description { get; }
}

public interface IMessageHandlerProvider
{
    IMessageHandler GetMessageHandler();

    ITypeMapper GetMessageQueue();
}

public interface IMessageSink
{
    void PostMessage(string message);
}

public delegate void OperationResultHandler(OperationResult result);

public delegate void IssueReportedHandler(IssueEventArgs issue);

public interface IIssueNotifier
{
    event IssueReportedHandler IssueRaised;

    event IssueReportedHandler IssueResolved;
}

/// <summary>
/// The pool size is a long, while a single buffer size is an int.
/// </summary>
public interface IBufferManagerFactory
{
    BufferManager CreateBufferManager(long maxBufferPoolSize, int maxBufferSize);
}

public interface IDriveProvider
{
    DriveInfo GetDrive(string path);

    DriveInfo GetSystemDrive();

    IEnumerable<DriveInfo> GetDrives();

    void RefreshDrives();
}

public interface INetworkConfigurator
{
    List<NetworkAdapterInfo> GetNetworkAdapters();

    /// <summary>
    /// The address, mask, gateway and DNS arrays are passed side by side for a single adapter.
    /// </summary>
    void ConfigureAdapters(string adapterId, string adapterName, bool useDhcp, string[] ipAddresses, string[] subnetMasks, string[] gateways, string[] dnsServers);
}

/// <summary>
/// Shared constant so every user spells the swap key the same way.
/// </summary>
public static class SwapStrings
{
    public const string Swap = "swap";
}

/// <summary>
/// Counts are given in batches; each AddConsumers should be balanced by a matching DelConsumers.
/// </summary>
public interface IConsumerCounter
{
    void AddConsumers(int cnt);

    void DelConsumers(int cnt);
}

public interface ICapacityConfigurable
{
    void SetCapacity(int capacity);
}

public interface IFrameStoreProvider
{
    IWorkerThread GetFrameStore();
}

public struct Point3D
{
    public double X;

    public double Y;

    public double Z;
}

public interface ITimeMatcher
{
    /// <summary>
    /// Two overloads: one compares two timestamps, the other checks a single integer value.
    /// </summary>
    bool IsInTolerance(DateTime first, DateTime second, double tolerance);

    bool IsInTolerance(int value, double tolerance);
}

public interface IRelationManager : IDisposable
{
    void Link(Guid firstId, Guid secondId);

    void Unlink(Guid firstId, Guid secondId);
}

public interface IStreamWriter : IDisposable
{
    double GetBandwidth();

    /// <summary>
    /// With copyBytesBeforeSend set, the bytes are copied first, so the caller can reuse payload
    /// once Write returns.
    /// </summary>
    bool Write(byte[] payload, int offset, int count, bool copyBytesBeforeSend = false);
}
