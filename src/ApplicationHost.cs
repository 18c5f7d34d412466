/*
 * Runs the application's startup and shutdown through one process-wide host. CreateStartup keeps
 * one host per root registration module type. Start registers and builds services in the
 * ServiceLocator, behind a splash window when allowed, and queues external plugin initialization
 * on a background task. It then publishes static services, constructs the application module,
 * waits for the background work and runs the module. MrEvent is set partway through Start, so
 * repeated Start calls and shutdown block until loading has reached that point. WriteMessage is
 * the shutdown path and ends the process, and a failed startup step logs and exits with code 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Gardalor;
using Gardalor.Config;
using Gardalor.Modules;
using Gardalor.Util;

public class ApplicationHost : IService, IMessageWriter
{
    /// <summary>
    /// Ten minutes in milliseconds, used both as the MrEvent wait limit and as the limit for
    /// background initialization tasks.
    /// </summary>
    private const int TaskAggregatorTimeout = 600000;

    /// <summary>
    /// The factory runs on the first read of Instance, not during Start, and it reads CoreServices,
    /// which SetCoreServices assigns in Start; isThreadSafe lets concurrent first readers share one
    /// run.
    /// </summary>
    private static readonly Lazy<IRunnableService> LazyInstance =
        new Lazy<IRunnableService>(
            () =>
            {
                var service = CoreServices.GetConfigProvider().GetRunnableService();
                service.Start();
                return service;
            },
            isThreadSafe: true);
    private static readonly IMcLogger StartupLogger = LogHost.ApplicationLogger;
    private static readonly object SyncStartup = new object();
    /// <summary>
    /// Starts unsignalled and is never reset: once Start sets it, WaitEventHandling returns at once
    /// for every later caller.
    /// </summary>
    private static readonly ManualResetEvent MrEvent = new ManualResetEvent(false);
    private static ConsoleListener _consoleListener;
    /// <summary>
    /// Current host, replaced whenever CreateStartup sees a different root module type; the static
    /// PluginHost and PluginManager properties read from it.
    /// </summary>
    private static ApplicationHost Default;
    /// <summary>
    /// Root module type of the current Default; LoadServicesWithoutSplashScreen registers this
    /// type, so the instance depends on this static state.
    /// </summary>
    private static Type _startupClass;

    private PluginHost _pluginHost;
    /// <summary>
    /// Guarded by _syncRoot; set as soon as the first Start begins, so later Start calls only wait,
    /// and WriteMessage uses it to choose between immediate exit and full release.
    /// </summary>
    private bool _initialized;
    private ConsoleCommandDispatcher _commandDispatcher;
    private readonly ServiceLocator _serviceLocator;
    private readonly PerformanceLogger _performanceLogger;
    private readonly IApplicationModule _applicationModule;
    private readonly StartupOptions _startupOptions;
    private readonly AppStageTracker _stageTracker;
    private readonly AssemblyResolver _assemblyResolver;
    private readonly object _syncRoot = new object();
    /// <summary>
    /// Holds the background plugin registration that WaitInitializationTasks joins before the
    /// module is run.
    /// </summary>
    private readonly TaskAggregator _initializedTasksAggregator = new TaskAggregator();

    /// <summary>
    /// Add to the event action before the free
    /// </summary>
    public event Action<int> BeforeRelease;

    /// <summary>
    /// Add the action on to the event after the release
    /// </summary>
    public event Action AfterRelease;

    /// <summary>
    /// Passes options constructed with true, whereas BuildServices passes false.
    /// </summary>
    public static ApplicationHost CreateStartup<TRootApp>(
        IApplicationModule applicationModule) where TRootApp : RegistrationModule
    {
        return CreateStartup<TRootApp>(applicationModule,
            new StartupOptions(true));
    }

    /// <summary>
    /// A repeat call with the same TRootApp returns the cached host and ignores its arguments; for
    /// example, calling with A and then A yields one host, while a later call with B builds a new
    /// one and replaces Default. Each new host runs Initialization again, so its global handlers
    /// are added again.
    /// </summary>
    public static ApplicationHost CreateStartup<TRootApp>(
        IApplicationModule applicationModule,
        StartupOptions startupOptions) where TRootApp : RegistrationModule
    {
        lock (SyncStartup)
        {
            if (Default == null ||
                _startupClass == null ||
                _startupClass != typeof (TRootApp))
            {
                _startupClass = typeof (TRootApp);
                Default = new ApplicationHost(applicationModule,
                    startupOptions);
            }

            return Default;
        }
    }

    public static IServiceFactoryHub CoreServices { get; internal set; }

    /// <summary>
    /// The console listener Start creates; the program starts it once the host has started.
    /// </summary>
    internal static ConsoleListener ConsoleListener => _consoleListener;

    /// <summary>
    /// Extra service instances are registered on the locator before Start, so they are present when
    /// the root module is registered and the locator is built. Because hosts are cached per type, a
    /// second call with the same type reuses a started host, whose Start then only waits.
    /// </summary>
    internal static IServiceResolver BuildServices<TRootApp>(
        Dictionary<Type, IService> services = null) where TRootApp : RegistrationModule
    {
        var host = CreateStartup<TRootApp>(new PluginModule(),
            new StartupOptions(false));
        if (services != null)
            host._serviceLocator.RegisterServices(services);
        host.Start();

        return host._serviceLocator;
    }

    internal static IServiceResolver BuildServices(Dictionary<Type, IService> services = null)
    {
        return BuildServices<TestModuleWithDecoders>(services);
    }

    public static IRunnableService Instance => LazyInstance.Value;

    /// <summary>
    /// Both accessors go through Default and throw NullReferenceException if no host has been
    /// created yet.
    /// </summary>
    public static PluginHost PluginHost
    {
        get { return Default._pluginHost; }
        set { Default._pluginHost = value; }
    }

    /// <summary>
    /// The plugin host and the service locator under the names ApplicationHost.2.cs gave them,
    /// which their callers use.
    /// </summary>
    public static PluginHost Host
    {
        get { return PluginHost; }
        set { PluginHost = value; }
    }

    public static IServiceLocator PluginManager
    {
        get { return Default._serviceLocator; }
    }

    /// <summary>
    /// The locator's AssemblyLoaded event is wired to the resolver before any registration, so
    /// assemblies loaded while building services reach it; WriteMessage unhooks it during release.
    /// </summary>
    private ApplicationHost(IApplicationModule applicationModule,
        StartupOptions startupOptions)
    {
        var hostEnvironment = new HostEnvironment();
        LocalizationSetup.InitializeLocalization();
        _performanceLogger = new PerformanceLogger();
        _assemblyResolver = new AssemblyResolver();
        _stageTracker = new AppStageTracker(StartupLogger);
        _serviceLocator = new ServiceLocator(hostEnvironment, _stageTracker);
        _serviceLocator.AssemblyLoaded += _assemblyResolver.RegisterAssembly;
        _startupOptions = startupOptions;
        _applicationModule = applicationModule;

        Initialization();
    }

    /// <summary>
    /// Start of the application. After this method, you can use the services
    /// </summary>
    public void Start()
    {
        // Only the first caller runs the sequence below; a later caller waits on MrEvent while
        // still holding the lock.
        lock (_syncRoot)
        {
            if (_initialized)
            {
                WaitEventHandling();
                return;
            }

            _initialized = true;
            StartupLogger.LogInfo("The application is running.");
        }

        GitInfoReporter.LogGitInfo();
        InitializeSmokeTests();
        CreateConsoleListener();
        ShowSplashScreenAndLoadServicesBlocking();
        RegisterExternalPluginsBackground();
        // Signalled after services are built and plugin registration is only queued, so released
        // waiters may run while plugins are still initializing in the background.
        MrEvent.Set();
        // These four steps resolve from the built locator, so they must follow service loading;
        // CoreServices must be set before anything reads Instance.
        InitializeProductContext(_serviceLocator);
        SetCoreServices(_serviceLocator);
        SetDependencies(_serviceLocator);
        SetUpdateSettings(_serviceLocator);
        BuildSubsystems();
        // Plugin registration has to finish before Run; a timeout exits the process.
        WaitInitializationTasks();
        SetUpAndStartSubsystems();
        SmokeTests.Mark(SmokeMarker.AppStarted);
        OnHostWasStarted(_serviceLocator);
    }

    public void WriteMessage(string exitMessage = "")
    {
        WriteMessage(0, exitMessage);
    }

    /// <summary>
    /// Never returns normally. If Start has not begun, it exits at once with exitCode and raises no
    /// release events; otherwise it waits for MrEvent, runs each release stage in its own try so
    /// one failure does not skip the next, and the finally exits with exitCode. An empty message
    /// skips the first log line.
    /// </summary>
    public void WriteMessage(int exitCode, string exitMessage = "")
    {
        if (!string.IsNullOrEmpty(exitMessage))
            StartupLogger.LogInfo($"ShutDown, exitCode = {exitCode}, message = {exitMessage}");

        lock (_syncRoot)
        {
            if (!_initialized)
                ProcessHelper.CollectGarbageAndExit(exitCode);
            else
                WaitEventHandling();
        }

        try
        {
            try
            {
                OnBeforeRelease(exitCode);
            }
            catch (Exception exception)
            {
                StartupLogger.LogException(exception,
                    "Failed to execute Beforerelese action when you stop the application.");
            }

            try
            {
                StartupLogger.LogInfo("Deinitialization begins ...");
                // A foreground thread keeps the process alive, so release is not cut short when
                // other foreground threads end.
                Thread.CurrentThread.IsBackground = false;
                _applicationModule.Release();
                _serviceLocator.AssemblyLoaded -= _assemblyResolver.RegisterAssembly;
                _assemblyResolver.Dispose();
                if (_consoleListener != null)
                    _consoleListener.Stop();
                // Not null here, because Start creates the dispatcher before setting MrEvent,
                // which this path has already waited for.
                _commandDispatcher.Dispose();
                StartupLogger.LogInfo("Deinitialization was successful.");
            }
            catch (Exception generalResourcesFreeingException)
            {
                StartupLogger.LogException(generalResourcesFreeingException,
                    "Error when freeing resources.");
            }

            try
            {
                OnAfterRelease();
            }
            catch (Exception exception) when (exception is ThreadAbortException ||
                                              exception is ThreadInterruptedException)
            {
                // An abort or interrupt raised by an AfterRelease handler still records the
                // finished marker.
                SmokeTests.Mark(SmokeMarker.AppFinished);
            }
            catch (Exception exception)
            {
                StartupLogger.LogException(exception,
                    "Could not execute Afterrelease Actions when you stop the application.");
            }

            SmokeTests.Mark(SmokeMarker.AppFinished);
        }
        finally
        {
            StartupLogger.LogInfo("The application is stopped.");
            ProcessHelper.CollectGarbageAndExit(exitCode);
        }
    }

    /// <summary>
    /// Sets process-wide state: a connection limit of 10000, a certificate callback that accepts
    /// only certificates with no SSL policy errors, and handlers for domain-level, unobserved task
    /// and Windows Forms thread exceptions.
    /// </summary>
    private void Initialization()
    {
        ServicePointManager.DefaultConnectionLimit = 10000;
        ServicePointManager.ServerCertificateValidationCallback +=
            (sender, certificate, chain, errors) => errors == SslPolicyErrors.None;

        AppDomain.CurrentDomain.UnhandledException += AppDomain_UnhandledException;
        TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
        System.Windows.Forms.Application.ThreadException += ApplicationOnThreadException;
    }

    private static void OnHostWasStarted(IServiceResolver serviceResolver)
    {
        var preparedString = serviceResolver
            .GetService<IServiceFactoryHub>()
            .GetEnvironmentInfo()
            .BuildTextOfHostConfiguration();
        LogHost.SystemLogger.LogInfo(preparedString);
    }

    private void CreateConsoleListener()
    {
        _commandDispatcher = new ConsoleCommandDispatcher(this);
        // The listener is only created here; the ConsoleListener property exposes it for starting
        // later.
        _consoleListener = new ConsoleListener(Console.In, Console.Out, _commandDispatcher);
    }

    private void InitializeSmokeTests()
    {
        // Smoke-test mode is used only when the startup options' arguments contain -smoke.
        if (!_startupOptions.CommandLineArgs.Contains("-smoke"))
            return;
        SmokeTests.Initialize(AppEnvironment.ExecutableDirectory, this);
    }

    private void InitializeProductContext(IServiceResolver serviceResolver)
    {
        var logger = LogHost.GetLogger2("!_System_!");
        var applicationSettings = serviceResolver.GetService<ApplicationSettings>();
        var requestBuilderService = serviceResolver.GetService<IRequestBuilderService>();
        ProductContext.Initialize(logger, applicationSettings, requestBuilderService);
    }

    private void SetCoreServices(IServiceResolver serviceResolver)
    {
        CoreServices = serviceResolver.GetService<IServiceFactoryHub>();
        CoreServices.GetEnvironmentInfo().RefreshEnvironment();
    }

    private void SetDependencies(IServiceResolver serviceResolver)
    {
        FieldDependenciesInjectorProvider.Initialize(serviceResolver.ResolveService<IFieldDependenciesInjector>(typeof(IFieldDependenciesInjector)));
    }

    private void SetUpdateSettings(IServiceResolver serviceResolver)
    {
        // Any exception is swallowed, so a missing authentication session or config reader leaves
        // SelfExpandingConfig without dependencies and startup goes on.
        try
        {
            var authenticationSession = serviceResolver.GetService<IAuthenticationSession>();
            var generalConfigParamsReader = serviceResolver.GetService<IGeneralConfigParamsReader>();
            SelfExpandingConfig.SetDependencies(authenticationSession, generalConfigParamsReader);
        }
        catch (Exception)
        {
            //nothing
        }
    }

    private void WaitEventHandling()
    {
        // If MrEvent is still unsignalled after ten minutes, the process exits with code 1 instead
        // of waiting further.
        if (!MrEvent.WaitOne(TaskAggregatorTimeout))
        {
            KillAppAndSendMessageAboutException(
                "Probably can't wait while 'Construct' or 'Release' finished; IAppConstructor. Killing the app.");
        }
    }

    private void ShowSplashScreenAndLoadServicesBlocking()
    {
        try
        {
            if (CanShowSplash)
                ShowSplashWindowDuringBlockingMethod(LoadServicesWithoutSplashScreen);
            else
                LoadServicesWithoutSplashScreen();

            StartupLogger.LogInfo("The loading of plugins was successful.");
        }
        catch (Exception exc)
        {
            // Any failure in registration, locator build or plugin host resolution ends the
            // process with code 1.
            KillAppAndSendMessageAboutException(exc, "Error loading services.");
        }
    }

    private void RegisterExternalPluginsBackground()
    {
        _initializedTasksAggregator.StartNew(nameof(RegisterExternalPluginsOrCrushIfUnable),
            RegisterExternalPluginsOrCrushIfUnable);
    }

    private void RegisterExternalPluginsOrCrushIfUnable()
    {
        // Failures of individual plugins are logged inside RegisterPlugins, so only errors outside
        // its per-plugin try end the process here.
        try
        {
            RegisterPlugins();
            StartupLogger.LogInfo("External plugins are registered.");
        }
        catch (Exception exc)
        {
            KillAppAndSendMessageAboutException(exc, "Fail register external plugins.");
        }
    }

    private void BuildSubsystems()
    {
        try
        {
            _performanceLogger.Start();
            StartupLogger.LogInfo("Run the application of the application.");
            _applicationModule.Construct(_serviceLocator);
            StartupLogger.LogInfo("Run an application.");
        }
        catch (Exception exc)
        {
            KillAppAndSendMessageAboutException(exc, "Fail build subsystems.");
        }
    }

    private void WaitInitializationTasks()
    {
        // The aggregator is cleared whether or not the wait succeeded.
        var success = _initializedTasksAggregator.WaitAll(TaskAggregatorTimeout);
        _initializedTasksAggregator.Clear();

        if (success)
            return;

        // Joins action names with ", "; for example, names A and B give "A, B", which goes into
        // the exit message.
        var actionName = _initializedTasksAggregator
            .GetNotCompletedActionNames()
            .Aggregate((actionsNames, name) => actionsNames + ", " + name);

        KillAppAndSendMessageAboutException(
            $"Some tasks for client initialization didn't complete in time: {actionName}.{Environment.NewLine}Close the client");
    }

    private void SetUpAndStartSubsystems()
    {
        try
        {
            _applicationModule.Run(this);
        }
        catch (Exception exc)
        {
            KillAppAndSendMessageAboutException(exc, "Fail try start subsystems.");
        }
    }

    /// <summary>
    /// Shared failure exit for the startup steps: it logs, then exits with code 1.
    /// </summary>
    private static void KillAppAndSendMessageAboutException(Exception exc, string message)
    {
        StartupLogger.LogException(exc, message);
        ProcessHelper.CollectGarbageAndExit(1);
    }

    private void KillAppAndSendMessageAboutException(string message)
    {
        // Wraps the text in a GardalorException and logs it with an empty message.
        KillAppAndSendMessageAboutException(new GardalorException(message), "");
    }

    private void LoadServicesWithoutSplashScreen()
    {
        // Stage markers bracket the two phases, so the tracker sees registration and then the
        // build. The root type must be registered before BuildLocator, and IPluginHost can be
        // resolved only after it.
        _stageTracker.BeginRegistration();
        _serviceLocator.RegisterModule(_startupClass, this);
        _stageTracker.BeginBuild();
        _serviceLocator.BuildLocator();
        // The cast requires the registered IPluginHost to be a PluginHost; otherwise
        // InvalidCastException reaches the caller's catch and the process exits.
        _pluginHost = (PluginHost)((IServiceResolver)_serviceLocator).ResolveService<IPluginHost>(typeof(IPluginHost));
    }

    private void RegisterPlugins()
    {
        foreach (IPlugin plugin in _serviceLocator.GetPlugins())
        {
            try
            {
                // Each plugin receives the host resolved during loading; a failing plugin is
                // logged by name and the remaining plugins still run.
                plugin.Initialize(_pluginHost);
            }
            catch (Exception exception)
            {
                StartupLogger.LogException(exception, "Error when initializing an external plugin " + plugin.Name);
            }
        }
    }

    private void ShowSplashWindowDuringBlockingMethod(Action blockingMethod)
    {
        var splashScreen = new SplashScreen(Assembly.GetExecutingAssembly(), GetSplashScreenResourceName());
        // Show(false) disables auto-close, so the window stays until the finally closes it with a
        // 500 ms fade, even when blockingMethod throws.
        splashScreen.Show(false);
        try
        {
            blockingMethod();
        }
        finally
        {
            splashScreen.Close(TimeSpan.FromMilliseconds(500));
        }
    }

    private string GetSplashScreenResourceName()
    {
        var now = DateTime.UtcNow;
        // Since && binds tighter than ||, this reads as (month 12 and day above 14) or (month 1
        // and day below 21), in UTC; for example, month 12 day 14 gives the regular image and
        // month 12 day 15 the seasonal one.
        if (now.Month == 12 && now.Day > 14 || now.Month == 1 && now.Day < 21)
            return "core/images/ChristmasSplashScreen.png";
        return "core/images/SplashScreen.png";
    }

    private bool CanShowSplash
    {
        get
        {
            // This check uses the raw process command line rather than the startup options'
            // arguments.
            if (!_startupOptions.EnableDiagnostics || !Environment.UserInteractive)
                return false;
            if (Environment.CommandLine.Contains("-nosplash"))
                return false;
            if (AppEnvironment.IsTestHost)
                return false;

            try
            {
                // Console.Clear throws when there is no usable console window, so the splash is
                // shown only then, and a process with a real console has it cleared and gets no
                // splash.
                Console.Clear();
                return false;
            }
            catch
            {
                return true;
            }
        }
    }

    private void OnBeforeRelease(int exitCode)
    {
        // Copying the delegate to a local keeps a concurrent unsubscribe from nulling it between
        // the check and the call; the exit code is logged even with no subscribers.
        var beforeRelease = BeforeRelease;
        LogHost.ApplicationLogger.LogInfo("OnBeforeRelease. ExitCode = " + exitCode.ToString());
        if (beforeRelease == null)
            return;
        beforeRelease.Invoke(exitCode);
    }

    private void OnAfterRelease()
    {
        AfterRelease?.Invoke();
    }

    private void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
    {
        LogHost.LogErrorMessage("Unprocessed exception toaskscheduler.unobservedTaskException. \n" +
                                $"{e.Exception}");
        // Marking the exception observed stops the runtime's unobserved-task escalation from
        // applying to it.
        e.SetObserved();
    }

    private void ApplicationOnThreadException(object sender, ThreadExceptionEventArgs e)
    {
        // Logs only and lets the process continue.
        LogHost.LogErrorMessage(
            $"Unprocessed exclusion application.threadexception. \n{e.Exception}");
    }

    /// <summary>
    /// The attribute lets this handler run for corrupted-state exceptions on .NET Framework.
    /// Outside the test host it dumps memory and logs when the object is an Exception, then exits
    /// with code 1 even when the runtime is not terminating; if any of that throws, the process is
    /// killed.
    /// </summary>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    private void AppDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        if (AppEnvironment.IsTestHost)
            return;

        try
        {
            var exception = e.ExceptionObject as Exception;
            if (exception != null)
            {
                LogHost.CaptureMemoryDump(exception);
                LogHost.LogException(exception, "Unprocessed exception in the application domain. \n");
            }

            if (e.IsTerminating)
            {
                LogHost.LogErrorMessage(
                    "Emergency completion of the application due to the unprocessed exception in the application domain.");
            }

            Environment.Exit(1);
        }
        catch (Exception)
        {
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
    }
}
