/*
 * Declares service-infrastructure contracts: registration of IService implementations by type,
 * instance or options, typed resolution, component loading, installation, version and report
 * lookup, configuration resolution, queued message handling, issue events, drive listing, consumer
 * counting, a 3D point and a stream writer. The registration methods carry generic constraints
 * that tie every implementation type to its service type.
 */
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
    /// The constraint TImplementation : TService turns a mismatched pair into a compile-time error,
    /// and TService must itself be an IService.
    /// </summary>
    void RegisterImplementation<TService, TImplementation>() where TService : IService where TImplementation : TService;

    void RegisterInstance<TService>(TService instance) where TService : IService;

    void RegisterWithOptions<TService, TImplementation>(HandlerRegistration registration) where TService : IService where TImplementation : TService;
}


internal interface IServiceResolver : IServiceLocator
{
    /// <summary>
    /// Takes the service type as a runtime Type while also fixing T, so the two can name different
    /// types and the caller chooses both.
    /// </summary>
    T GetService<T>(Type serviceType);

    IEnumerable<T> GetServices<T>(Type serviceType);
}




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

public interface IConfigResolver : IDisposable
{
    bool IsConfigLoaded();

    string ResolveConfigValue(string key);

    void NotifyConfigChanged(CommonConfig commonConfig);
}

/// <summary>
/// Accepts and Handle both take an IQueuedMessage, so a dispatcher can test a message with Accepts
/// before passing it to Handle.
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


public interface IDriveProvider
{
    DriveInfo GetDrive(string path);

    DriveInfo GetSystemDrive();

    IEnumerable<DriveInfo> GetDrives();

    void RefreshDrives();
}



public interface IConsumerCounter
{
    /// <summary>
    /// Both methods change the count by a delta cnt, not by single steps.
    /// </summary>
    void AddConsumers(int cnt);

    void DelConsumers(int cnt);
}



/// <summary>
/// Mutable struct with public fields: assigning it copies all three values, so changing a copy
/// leaves the source untouched.
/// </summary>
public struct Point3D
{
    public double X;

    public double Y;

    public double Z;
}



public interface IStreamWriter : IDisposable
{
    double GetBandwidth();

    /// <summary>
    /// copyBytesBeforeSend defaults to false, so a caller wanting copying must request it
    /// explicitly.
    /// </summary>
    bool Write(byte[] payload, int offset, int count, bool copyBytesBeforeSend = false);
}
