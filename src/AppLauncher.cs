/*
 * Starts, runs and shuts down the application process as one shared launcher object per handler
 * type, holding the service host, plugin host and console command loop. The static Construct
 * methods create or reuse the single instance, and Start then runs a fixed startup sequence: load
 * services, begin plugin initialization, signal the shared started event, wire global accessors,
 * build and run the environment. SendMessage is the shutdown path: it waits for that started
 * event, raises the before-release handlers, releases resources and the after-release handlers,
 * and ends with an exit call. Global exception hooks installed in the constructor log unhandled
 * errors from the domain, tasks and WinForms threads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Gardalor;
using Gardalor.Util;

/// <summary>
/// Приложение. Проще говоря набор сервисов.
/// </summary>
public class AppLauncher : IService, IMessageSender
{
    /// <summary>
    /// 600000 ms is ten minutes; this same limit is used both for waiting on the started event and
    /// for waiting on the initialization tasks.
    /// </summary>
    const int AppInitializationTimeoutMs = 600000;

    /// <summary>
    /// Raised by SendMessage with the exit code before the environment is released; each handler
    /// sees the same code passed to SendMessage.
    /// </summary>
    public event Action<int> beforeReleaseHandlers;

    /// <summary>
    /// Raised by SendMessage after resources are released, just before the final exit call.
    /// </summary>
    public event Action afterReleaseHandlers;

    /// <summary>
    /// Устанавливает текущую реализацию IAppConstructor.
    /// </summary>
    public static AppLauncher Construct<T>(IApplicationComponent environment)
        where T : MessageHandlerBase
    {
        return Construct<T>(environment, new StartupOptions(true));
    }

    /// <summary>
    /// Устанавливает текущую реализацию IAppConstructor.
    /// </summary>
    public static AppLauncher Construct<T>(IApplicationComponent environment, StartupOptions options)
        where T : MessageHandlerBase
    {
        // Keeps one shared instance: Construct<A> twice returns the same object, while a later
        // Construct<B> builds a new one and replaces the stored type, which OnLoadServices later
        // registers as the module. When the instance is reused, the environment and options passed
        // now are ignored.
        lock (_classLock)
        {
            if (_appConstructor == null || _concreteAppConstructorType == null || _concreteAppConstructorType != typeof(T))
            {
                _concreteAppConstructorType = typeof(T);
                _appConstructor = new AppLauncher(environment, options);
            }

            return _appConstructor;
        }
    }

    public static IClientServices ClientServices
    {
        get { return _clientServices; }
        // Assigned by RegisterClientServices during Start; until then it holds null.
        internal set { _clientServices = value; }
    }

    public static IServiceLocator BuildEmptyConfiguration<T>(
        Dictionary<Type, IService> predefinedServices = null) where T : MessageHandlerBase
    {
        // If the shared instance already exists for T, that instance is returned and Start only
        // waits on the started event, so predefined services are added to an already built host.
        var tempAppConstructor = Construct<T>(new ServiceComponent(), new StartupOptions(false));
        if (predefinedServices != null)
        {
            // Added before Start so these services are in the host before OnLoadServices registers
            // the module.
            tempAppConstructor._applicationHost.AddRangeCheckDuplicates(predefinedServices);
        }

        tempAppConstructor.Start();
        return tempAppConstructor._applicationHost;
    }

    public static IServiceLocator BuildEmptyConfiguration(
        Dictionary<Type, IService> predefinedServices = null)
    {
        return BuildEmptyConfiguration<ApplicationModule>(predefinedServices);
    }

    public static IUiSynchronizer CoreService
    {
        get
        {
            // The value is created on first read and needs ClientServices to be set, so it must
            // not be read before RegisterClientServices has run in Start.
            return _coreService.Value;
        }
    }

    public static PluginHost PluginHost
    {
        // Reads the shared instance, so it requires a prior Construct call; the value is filled by
        // OnLoadServices.
        get { return _appConstructor._pluginHost; }
        set { _appConstructor._pluginHost = value; }
    }

    /// <summary>
    /// The true argument makes the Lazy thread-safe, so concurrent first reads create and start
    /// only one synchronizer.
    /// </summary>
    static readonly Lazy<IUiSynchronizer> _coreService = new Lazy<IUiSynchronizer>(() =>
    {
        var synchronizer = ClientServices.GetUserService().GetUiSynchronizer();
        synchronizer.Start();
        return synchronizer;
    }, true);

    static readonly IMcLogger _log = ErrorLogger.Default;

    static readonly object _classLock = new object();

    /// <summary>
    /// Static, so it is shared by every instance; it is set once in Start and never reset, after
    /// which any wait on it returns at once.
    /// </summary>
    static readonly ManualResetEvent _startedEvent = new ManualResetEvent(false);

    static IClientServices _clientServices;
    static ConsoleListener _consoleListener;
    static AppLauncher _appConstructor;
    static Type _concreteAppConstructorType;

    PluginHost _pluginHost;
    /// <summary>
    /// Read and written only under _lock, so exactly one caller runs the startup sequence.
    /// </summary>
    bool _isStarted;
    CommandDispatcher _commandDispatcher;
    readonly ApplicationHost _applicationHost;
    readonly StartupGate _startupGate;
    readonly IApplicationComponent _environment;
    readonly StartupOptions _options;
    readonly ServiceRegistry _serviceRegistry;
    readonly AssemblyLoadObserver _assemblyLoadObserver;

    readonly object _lock = new object();
    /// <summary>
    /// Collects named initialization tasks, which are waited on together after Construct with the
    /// ten-minute limit.
    /// </summary>
    readonly TaskAggregator _initializedTasksAggregator = new TaskAggregator();

    /// <summary>
    /// Приватный конструктор.
    /// </summary>
    AppLauncher(IApplicationComponent environment, StartupOptions options)
    {
        var operatingSystemInfo = new OperatingSystemInfo();
        LocalizationSetup.Initialize();

        _startupGate = new StartupGate();
        _assemblyLoadObserver = new AssemblyLoadObserver();
        _serviceRegistry = new ServiceRegistry(_log);
        _applicationHost = new ApplicationHost(operatingSystemInfo, _serviceRegistry);
        // The host, registry and observer are created here before Initialize, so the global
        // exception handlers are hooked only after these are built; each new instance adds its own
        // handler subscriptions.
        _applicationHost.AssemblyLoaded += _assemblyLoadObserver.OnAssemblyLoaded;

        _options = options;
        _environment = environment;
        Initialize();
    }

    public void Start()
    {
        // A second caller, or one arriving during startup, waits for the started event instead of
        // starting again.
        lock (_lock)
        {
            if (_isStarted)
            {
                WaitUntilStartedOrCrush();
                return;
            }

            _isStarted = true;
            _log.LogInfo("Приложение запущено.");
        }

        // Order matters: services must be loaded before the product type, client services and
        // field injector are taken from the host. The started event is set right after plugin
        // registration is handed to the aggregator, before that task is waited for, so waiting
        // callers continue while plugin initialization may still run.
        GitInfoReader.LogRepositoryInfo();
        SmokeTestInitalize();
        CreateConsoleExecutor();
        LoadServices();
        RegisterExternalPluginsOrCrushIfUnable();
        _startedEvent.Set();
        InitializeProductType(_applicationHost);
        RegisterClientServices(_applicationHost);
        RegisterFieldRegistrations(_applicationHost);
        Construct();
        CheckIfAppInitializedCompletedOrCrush();
        RunApplicationServices();
        SmokeTest.WriteMarker(LogMarker.AppStarted);
        WriteConfiguration(_applicationHost);
    }

    public void SendMessage(string message = "")
    {
        SendMessage(0, message);
    }

    /// <summary>
    /// When the launcher was never started, the exit call is made at once inside the lock;
    /// otherwise the caller waits for startup before releasing. Each release step has its own try
    /// so a failure in one still lets the next run, and the finally block always reaches the exit
    /// call.
    /// </summary>
    public void SendMessage(int exitCode, string message = "")
    {
        if (!string.IsNullOrEmpty(message))
        {
            _log.LogInfo(string.Format("ShutDown, exitCode = {0}, message = {1}", exitCode, message));
        }

        lock (_lock)
        {
            if (!_isStarted)
            {
                ProcessExitController.Exit(exitCode);
            }
            else
            {
                WaitUntilStartedOrCrush();
            }
        }

        try
        {
            try
            {
                BeforeRelease(exitCode);
            }
            catch (Exception ex)
            {
                _log.LogException(ex, "Не удалось выполнить BeforeRelease действия при остановке приложения.");
            }

            try
            {
                _log.LogInfo("Начинается деинициализация...");
                // A background thread would not keep the process alive, so the thread is made
                // foreground while resources are released.
                Thread.CurrentThread.IsBackground = false;
                _environment.Release();
                _applicationHost.AssemblyLoaded -= _assemblyLoadObserver.OnAssemblyLoaded;
                _assemblyLoadObserver.Dispose();
                if (_consoleListener != null)
                {
                    _consoleListener.Stop();
                }
                _commandDispatcher.Dispose();
                _log.LogInfo("Деинициализация прошла успешно.");
            }
            catch (Exception ex)
            {
                _log.LogException(ex, "Ошибка при освобождении ресурсов.");
            }

            try
            {
                AfterRelease();
            }
            catch (Exception ex) when (ex is ThreadAbortException || ex is ThreadInterruptedException)
            {
                SmokeTest.WriteMarker(LogMarker.AppStopped);
            }
            catch (Exception ex)
            {
                _log.LogException(ex, "Не удалось выполнить AfterRelease действия при остановке приложения.");
            }

            SmokeTest.WriteMarker(LogMarker.AppStopped);
        }
        finally
        {
            _log.LogInfo("Приложение остановлено.");
            ProcessExitController.Exit(exitCode);
        }
    }

    void Initialize()
    {
        // Raises the per-host concurrent connection limit used by ServicePointManager-based HTTP
        // requests.
        ServicePointManager.DefaultConnectionLimit = 10000;
        AppDomain.CurrentDomain.UnhandledException += OnCurrentDomain_UnhandledException;
        TaskScheduler.UnobservedTaskException += OnTaskScheduler_UnobservedTaskException;
        Application.ThreadException += OnApplication_ThreadException;
    }

    static void WriteConfiguration(IServiceLocator serviceLocator)
    {
        // Requires IClientServices in the host; the service tree text goes to the configuration
        // logger, not the default one.
        string configurationToString = serviceLocator.GetService<IClientServices>().GetConfiguration().BuildServicesTreeAsString();
        ErrorLogger.Configuration.LogInfo(configurationToString);
    }

    void CreateConsoleExecutor()
    {
        _commandDispatcher = new CommandDispatcher(this);
        // Listens on the process console streams and dispatches commands back to this launcher;
        // SendMessage stops it during release.
        _consoleListener = new ConsoleListener(Console.In, Console.Out, _commandDispatcher);
    }

    void SmokeTestInitalize()
    {
        // Smoke test markers are only set up when the command-line arguments contain "-smoke".
        if (!_options.CommandLineArgs.Contains("-smoke"))
        {
            return;
        }

        SmokeTest.Initialize(AppEnvironment.ExecutableDirectory, this);
    }

    void InitializeProductType(IServiceLocator serviceLocator)
    {
        IMcLogger systemLogger = ErrorLogger.GetLogger("!_System_!");
        IProductTypeProvider productTypeProvider = serviceLocator.GetService<IProductTypeProvider>();
        IRequestFactory requestFactory = serviceLocator.GetService<IRequestFactory>();
        ProductTypeAccessor.Initialize(systemLogger, productTypeProvider, requestFactory);
    }

    void RegisterClientServices(IServiceLocator serviceLocator)
    {
        ClientServices = serviceLocator.GetService<IClientServices>();
        ClientServices.GetConfiguration().Initialize();
    }

    void RegisterFieldRegistrations(IServiceLocator serviceLocator)
    {
        FieldDependenciesInjectorProvider.Initialize(serviceLocator.GetService<IFieldDependenciesInjector>());
    }

    void WaitUntilStartedOrCrush()
    {
        // WaitOne returns false when the event is not set within ten minutes, which leads to the
        // fatal-error path.
        if (!_startedEvent.WaitOne(AppInitializationTimeoutMs))
        {
            FatalError("Probably can't wait while 'Construct' or 'Release' finished; IAppConstructor. Killing the app.");
        }
    }

    void LoadServices()
    {
        try
        {
            if (IsRunSplashScreen)
            {
                ShowSplashScreenAndRunAction(OnLoadServices);
            }
            else
            {
                OnLoadServices();
            }

            _log.LogInfo("Загрузка плагинов прошла успешно.");
        }
        catch (Exception ex)
        {
            // Any failure while loading services, with or without the splash screen, goes to the
            // fatal-error path with exit code 1.
            FatalError(ex, "Error loading services.");
        }
    }

    void Construct()
    {
        try
        {
            // The startup gate is started before the environment builds its subsystems on the
            // host.
            _startupGate.Start();
            _log.LogInfo("Запускаем построение приложения.");
            _environment.Construct(_applicationHost);
            _log.LogInfo("Запуск приложения.");
        }
        catch (Exception ex)
        {
            FatalError(ex, "Fail build subsystems.");
        }
    }

    void CheckIfAppInitializedCompletedOrCrush()
    {
        // Names of unfinished tasks are joined by Aggregate, for example A, B and C become "A, B,
        // C".
        bool isCompletedInTime = _initializedTasksAggregator.WaitAll(AppInitializationTimeoutMs);
        _initializedTasksAggregator.Clear();
        if (isCompletedInTime)
        {
            return;
        }

        var notCompletedActionsNames = _initializedTasksAggregator.GetNotCompletedActionNames()
            .Aggregate((actionsNames, actionName) => string.Format("{0}, {1}", actionsNames, actionName));
        FatalError(string.Format(
            "Some tasks for client initialization didn't complete in time: {0}.{1}Close the client",
            notCompletedActionsNames, Environment.NewLine));
    }

    void RunApplicationServices()
    {
        try
        {
            _environment.Run(this);
        }
        catch (Exception ex)
        {
            FatalError(ex, "Fail try start subsystems.");
        }
    }

    static void FatalError(Exception ex, string message)
    {
        _log.LogException(ex, message);

        // Every fatal path logs first and then requests exit with code 1.
        ProcessExitController.Exit(1);
    }

    void FatalError(string message)
    {
        // The message goes into a GardalorException so it is logged with the exception, and the
        // separate log text is left empty.
        FatalError(new GardalorException(message), string.Empty);
    }

    void OnLoadServices()
    {
        // Module registration is bracketed by Begin and EndRegistration on the registry; the
        // module type is the last T given to Construct.
        _serviceRegistry.BeginRegistration();
        _applicationHost.RegisterModule(_concreteAppConstructorType, this);
        _serviceRegistry.EndRegistration();
        _applicationHost.BuildSubsystems();
        // The host returns the interface, and the cast assumes the concrete PluginHost type that
        // the static PluginHost property exposes.
        _pluginHost = (PluginHost)((IServiceLocator)_applicationHost).GetService<IPluginHost>();
    }

    void RegisterExternalPluginsOrCrushIfUnable()
    {
        // The name given here is what appears in the timeout message if the task does not finish
        // in time.
        _initializedTasksAggregator.StartNew("RegisterExternalPluginsOrCrushIfUnable", () =>
        {
            try
            {
                InitializeExternalPlugins();
                _log.LogInfo("Внешние плагины зарегистрированы.");
            }
            catch (Exception ex)
            {
                FatalError(ex, "Fail register external plugins.");
            }
        });
    }

    void InitializeExternalPlugins()
    {
        // A failing plugin is logged by name and the loop goes on, so only errors outside a single
        // plugin call reach the fatal path.
        foreach (IPlugin plugins in _applicationHost.GetExternalPlugins())
        {
            try
            {
                plugins.Initialize(_pluginHost);
            }
            catch (Exception e)
            {
                _log.LogException(e, "Ошибка при инициализации внешнего плагина " + plugins.Name);
            }
        }
    }

    /// <param name="action">Функция, выполняющаяся под заставкой.</param>
    void ShowSplashScreenAndRunAction(Action action)
    {
        // The image is read as a resource of the executing assembly; Show(false) keeps it open
        // until the explicit Close in the finally block, which fades it over 500 ms.
        var splashScreen = new System.Windows.SplashScreen(
            Assembly.GetExecutingAssembly(),
            GetSplashScreenImagePath());
        splashScreen.Show(false);

        try
        {
            action();
        }
        finally
        {
            splashScreen.Close(TimeSpan.FromMilliseconds(500));
        }
    }

    static string GetSplashScreenImagePath()
    {
        var dateTime = DateTime.UtcNow;
        // && binds tighter than ||: month 12 day 15 picks the seasonal image, month 12 day 14 does
        // not, month 1 day 20 does.
        if (dateTime.Month == 12 && dateTime.Day > 14 ||
            dateTime.Month == 1 && dateTime.Day < 21)
        {
            return @"core/images/ChristmasSplashScreen.png";
        }
        else
        {
            return @"core/images/SplashScreen.png";
        }
    }

    bool IsRunSplashScreen
    {
        get
        {
            // Checks run cheapest first; the splash is skipped for options, non-interactive
            // sessions, the -nosplash switch or tests.
            if (!_options.ShowSplashScreen || !Environment.UserInteractive)
            {
                return false;
            }

            if (Environment.CommandLine.Contains("-nosplash"))
            {
                return false;
            }

            if (AppEnvironment.IsTestEnvironment)
            {
                return false;
            }

            try
            {
                // Console.Clear throws when there is no usable console, so the splash is shown
                // only for windowed runs; on success it also clears the console.
                Console.Clear();
                return false;
            }
            catch
            {
                return true;
            }
        }
    }

    void BeforeRelease(int exitCode)
    {
        // The delegate is copied to a local so an unsubscribe between the null check and the call
        // cannot leave a null delegate to invoke.
        var onBeforeRelease = beforeReleaseHandlers;
        ErrorLogger.Default.LogInfo("OnBeforeRelease. ExitCode = " + exitCode);
        if (onBeforeRelease == null)
        {
            return;
        }
        onBeforeRelease(exitCode);
    }

    void AfterRelease()
    {
        var onAfterRelease = afterReleaseHandlers;
        if (onAfterRelease == null)
        {
            return;
        }
        onAfterRelease();
    }

    void OnTaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
    {
        ErrorLogger.LogError(
            "Необработанное исключение TaskScheduler.UnobservedTaskException.\n" +
            $"{e.Exception}");
        // Marking the exception observed keeps the runtime from escalating it after it has been
        // logged.
        e.SetObserved();
    }

    void OnApplication_ThreadException(object sender, ThreadExceptionEventArgs e)
    {
        // Only logs; the application keeps running.
        ErrorLogger.LogError($"Необработанное исключение Application.ThreadException.\n{e.Exception}");
    }

    /// <summary>
    /// The attribute lets this handler also receive corrupted-state exceptions such as access
    /// violations on .NET Framework.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    void OnCurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        // In tests the handler neither logs nor exits, so the test runner handles the exception
        // itself.
        if (AppEnvironment.IsTestEnvironment)
        {
            return;
        }

        try
        {
            if (e.ExceptionObject is Exception ex)
            {
                ErrorLogger.LogLastFewMessages(ex);
                ErrorLogger.LogException(ex, "Необработанное исключение в домене приложения.\n");
            }

            if (e.IsTerminating)
            {
                ErrorLogger.LogError("Аварийное завершение приложения из-за необработанного исключения в домене приложения.");
            }

            // The process exits with code 1 whether or not the runtime marked the exception as
            // terminating; if logging or exit throws, the process is killed.
            Environment.Exit(1);
        }
        catch (Exception)
        {
            Process.GetCurrentProcess().Kill();
        }
    }
}
