/*
 * Runs a wrapped application module as a Windows service that is driven by a status-collecting
 * task. Construct publishes the settings to the installer base and fails unless the entry assembly
 * has a runnable installer. It then gets a task from the event journal and hooks its events. Run
 * starts the task, whose events construct and run the wrapped module and re-raise Started and
 * Stopped from this object. Calls must go Construct, Run, Release, because the handlers read the
 * locator and writer that those calls store.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.Configuration.Install;
using Gardalor.PlatformDependent.Daemon.Exceptions;


public class DaemonService : IApplicationModule
{
    private readonly IApplicationModule _DependencyContainerExtender;
    private IMessageWriter _mTerminator;
    private IServiceLocator _mctx;
    private readonly ServiceSettings _serviceInfo;
    private Gardalor.ControllerStatusCollection.IRunnableTask _appFactory;
    public ServiceSettings Settings
    {
        get { return _serviceInfo; }
    }

    public DaemonService(IApplicationModule aCommonDependencyRegistrar, ServiceSettings serviceInfo)
    {
        _DependencyContainerExtender = aCommonDependencyRegistrar;
        _serviceInfo = serviceInfo;
    }

    // ReSharper disable once InconsistentNaming
    private void CheckInstaller()
    {
        // Returns at the first public, non-abstract Installer subclass whose RunInstallerAttribute
        // is true, and throws if none exists. The abstract ServiceInstallerBase is skipped, so a
        // concrete subclass is required.
        Assembly entryAssembly = Assembly.GetEntryAssembly();
        var types = entryAssembly.GetTypes();
        foreach (var type in types)
        {
            if (!type.IsAbstract && type.IsPublic && typeof(Installer).IsAssignableFrom(type))
            {
                var attr = TypeDescriptor.GetAttributes(type)[typeof(RunInstallerAttribute)];
                var runInstallerAttribute = (RunInstallerAttribute)attr;
                if (runInstallerAttribute.RunInstaller)
                {
                    return;
                }
            }
        }
        throw new DaemonInstallerNotFoundException(@"Требуется установщик приложения в качестве службы в windows");
    }

    public void Construct(IServiceLocator serviceLocator)
    {
        ServiceInstallerBase.ServiceParam = Settings;
        CheckInstaller();

        _mctx = serviceLocator;
        Gardalor.IServiceStatusProvider iI = serviceLocator.GetService<IServiceFactoryHub>().GetEventJournal();
        _appFactory = iI.CreateStatusCollector(Settings);
        // Handler names do not match their events: ProgressChanged runs the registrar, and Failed
        // raises Stopped.
        _appFactory.ProgressChanged += OnAppWorker_BeforeTaskStarted;
        _appFactory.Stopped += OnAppWorker_AfterTaskStoped;
        _appFactory.Started += OnAppWorker_AfterTaskStarted;
        _appFactory.Failed += OnAppWorker_TaskStopTimeout;
    }
    public void Run(IMessageWriter appTerminator)
    {
        // Stored before Start because the ProgressChanged handler passes it to the wrapped module
        // and may fire once the task runs.
        _mTerminator = appTerminator;
        _appFactory.Start();

    }

    public void Release()
    {
        // Handlers are detached before Stop, so events raised while stopping no longer reach this
        // object; the wrapped module is released last.
        _appFactory.ProgressChanged -= OnAppWorker_BeforeTaskStarted;
        _appFactory.Stopped -= OnAppWorker_AfterTaskStoped;
        _appFactory.Started -= OnAppWorker_AfterTaskStarted;
        _appFactory.Failed -= OnAppWorker_TaskStopTimeout;
        _appFactory.Stop();
        _DependencyContainerExtender.Release();
    }

    private void OnAppWorker_BeforeTaskStarted(object sender, EventArgs e)
    {
        // Uses the locator from Construct and the writer from Run; every ProgressChanged event
        // repeats both calls.
        _DependencyContainerExtender.Construct(_mctx);
        _DependencyContainerExtender.Run(_mTerminator);
    }

    private void OnAppWorker_AfterTaskStoped(object sender, EventArgs e)
    {
        _mTerminator.WriteMessage(0, "ApplicationDemonStopped");
    }

    public event EventHandler Started;

    private void OnAppWorker_AfterTaskStarted(object sender, EventArgs e)
    {
        Started?.Invoke(this, e);
    }

    public event EventHandler Stopped;

    private void OnAppWorker_TaskStopTimeout(object sender, EventArgs e)
    {
        Stopped?.Invoke(this, e);
    }
}
