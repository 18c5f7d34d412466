/// <summary>
/// Hosts a process-wide application. A static factory keeps one instance per module type, and Start
/// drives it through console setup, service registration and build, external plugin initialization,
/// module construction and run. _stateLock and _isStarted let only the first caller run that
/// sequence; later callers block on the static _startupCompleted event, which is set once plugins
/// are registered. Log is the shutdown path: it waits for startup, raises BeforeRelease, releases
/// the module and console, raises AfterRelease and exits with the given code. Startup failures are
/// logged and end the process through AppHelpers.CollectAndExit with code 1.
/// </summary>
public class ApplicationHost : Gardalor.IService, IMessageLogger
{
    /// <summary>
    /// 600000 ms is ten minutes; WaitForStartup gives up after this and ends the process with code
    /// 1.
    /// </summary>
    private const int StartupTimeoutMs = 600000;

    private readonly ServiceLocator _serviceLocator;
    private readonly IApplicationModule2 _applicationModule;
    private readonly CommandLineOptions _options;
    /// <summary>
    /// Created by InitializeExternalPlugins, and can also be replaced through the static Host
    /// setter.
    /// </summary>
    private PluginHost _pluginHost;
    /// <summary>
    /// Set once under _stateLock by the first Start; Log reads it under the same lock to choose
    /// between exiting at once and waiting for startup.
    /// </summary>
    private bool _isStarted;
    private ConsoleShell _consoleShell;
    private readonly AppStateProvider _stateProvider;
    private readonly AssemblyLoadTracker _assemblyLoadTracker;

    public static ApplicationHost GetOrCreate<TModule>(IApplicationModule2 module) where TModule : IApplicationModule
    {
        return GetOrCreate<TModule>(module, new CommandLineOptions(true));
    }

    /// <summary>
    /// Returns the cached instance when it was made for the same TModule, and then the module and
    /// options passed here are ignored. A different TModule replaces the cached instance, so static
    /// accessors such as Host and PluginManager then refer to the new host. The check and the swap
    /// both run under _instanceLock, so two threads can't each build an instance.
    /// </summary>
    public static ApplicationHost GetOrCreate<TModule>(IApplicationModule2 module, CommandLineOptions options) where TModule : IApplicationModule
    {
        lock (_instanceLock)
        {
            if (_instance == null || _moduleType == null || _moduleType != typeof(TModule))
            {
                _moduleType = typeof(TModule);
                _instance = new ApplicationHost(module, options);
            }
            return _instance;
        }
    }

    private static ApplicationHost _instance;
    private static System.Type _moduleType;
    /// <summary>
    /// Static, so the session started by the latest Start is the one Log stops.
    /// </summary>
    private static ConsoleSession _consoleSession;

    /// <summary>
    /// Reads and writes through the cached instance, so GetOrCreate must have run first; otherwise
    /// _instance is null and access throws NullReferenceException.
    /// </summary>
    public static PluginHost Host
    {
        get { return _instance._pluginHost; }
        set { _instance._pluginHost = value; }
    }

    public static IServiceLocator PluginManager
    {
        get { return _instance._serviceLocator; }
    }

    /// <summary>
    /// Passes an UpdatePlugin as the module; if an instance for TModule already exists it is
    /// reused, and Start on it only waits for startup to finish.
    /// </summary>
    public static IServiceLocator StartApplication<TModule>() where TModule : IApplicationModule
    {
        GetOrCreate<TModule>(new UpdatePlugin()).Start();
        return PluginManager;
    }

    public static IServiceLocator StartApplication()
    {
        return StartApplication<DefaultApplicationModule>();
    }

    private readonly PerformanceMonitor2 _performanceMonitor = new PerformanceMonitor2();

    private readonly object _stateLock = new object();

    /// <summary>
    /// Private so construction goes through GetOrCreate. The tracker is subscribed before anything
    /// registers assemblies, and Log removes the subscription again.
    /// </summary>
    private ApplicationHost(IApplicationModule2 module, CommandLineOptions options)
    {
        _assemblyLoadTracker = new AssemblyLoadTracker();
        _stateProvider = new AppStateProvider(Logger);
        var repo = new PluginCatalog();

        _serviceLocator = new ServiceLocator(repo, _stateProvider);
        _serviceLocator.AssemblyRegistered += _assemblyLoadTracker.OnAssemblyRegistered;

        _options = options;
        _applicationModule = module;

        ProcessInitializer.Initialize();

        ConfigureEnvironment();
    }

    private static void ConfigureEnvironment()
    {
        // Increase the opened connections limit (by default it's 2).
        // The service accesses the server via WebRequest. The requests may be simultaneously processed from many different threads.
        System.Net.ServicePointManager.DefaultConnectionLimit = 10000;

        // Setup exception handlers.
        System.AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
        System.Threading.Tasks.TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
        System.Windows.Forms.Application.ThreadException += OnThreadException;
    }

    private static readonly Gardalor.IMcLogger Logger = LogHost.ApplicationLogger;

    private System.Action<int> beforeRelease;
    private System.Action afterRelease;

    /// <summary>
    /// Add and remove use a lock-free compare-and-swap loop: the delegate is combined from a
    /// snapshot and written back only if the field still holds that snapshot; if another thread
    /// changed it meanwhile, CompareExchange returns the newer value and the loop retries with it.
    /// </summary>
    public event System.Action<int> BeforeRelease
    {
        add
        {
            System.Action<int> initialValue = beforeRelease;
            System.Action<int> currentHandler;
            do
            {
                currentHandler = initialValue;
                System.Action<int> newHandler = (System.Action<int>)System.Delegate.Combine(currentHandler, value);
                initialValue = System.Threading.Interlocked.CompareExchange(ref beforeRelease, newHandler, currentHandler);
            }
            while ((object)initialValue != currentHandler);
        }
        remove
        {
            System.Action<int> initialValue = beforeRelease;
            System.Action<int> currentHandler;
            do
            {
                currentHandler = initialValue;
                System.Action<int> newHandler = (System.Action<int>)System.Delegate.Remove(currentHandler, value);
                initialValue = System.Threading.Interlocked.CompareExchange(ref beforeRelease, newHandler, currentHandler);
            }
            while ((object)initialValue != currentHandler);
        }
    }

    /// <summary>
    /// Same lock-free pattern as BeforeRelease, applied to afterRelease.
    /// </summary>
    public event System.Action AfterRelease
    {
        add
        {
            System.Action initialValue = afterRelease;
            System.Action currentHandler;
            do
            {
                currentHandler = initialValue;
                System.Action newHandler = (System.Action)System.Delegate.Combine(currentHandler, value);
                initialValue = System.Threading.Interlocked.CompareExchange(ref afterRelease, newHandler, currentHandler);
            }
            while ((object)initialValue != currentHandler);
        }
        remove
        {
            System.Action initialValue = afterRelease;
            System.Action currentHandler;
            do
            {
                currentHandler = initialValue;
                System.Action newHandler = (System.Action)System.Delegate.Remove(currentHandler, value);
                initialValue = System.Threading.Interlocked.CompareExchange(ref afterRelease, newHandler, currentHandler);
            }
            while ((object)initialValue != currentHandler);
        }
    }

    /// <summary>
    /// Smoke-test setup runs before the lock, so it happens on every call, repeated ones included.
    /// A second call sees _isStarted and blocks in WaitForStartup instead of rerunning the
    /// sequence.
    /// </summary>
    public void Start()
    {
        InitializeSmokeTest();

        lock (_stateLock)
        {
            if (_isStarted)
            {
                WaitForStartup();
                return;
            }

            _isStarted = true;
            Logger.LogInfo("Приложение запущено.");
        }

        StartConsole();
        LoadPlugins();
        RegisterExternalPlugins();
        // Set before ConstructApplication, so waiters in Start or Log resume once services and
        // plugins exist, without waiting for Construct and Run.
        _startupCompleted.Set();
        ConstructApplication();
        RunApplication();
        SmokeTestManager.SetStatus(ApplicationStatus.Running);
        InitializeCounters();
        LogProductInfo();
    }

    private void StartConsole()
    {
        _consoleShell = new ConsoleShell(this);
        // The session reads standard input and writes standard output through the shell; Log stops
        // it during release.
        _consoleSession = new ConsoleSession(System.Console.In, System.Console.Out, _consoleShell);
    }

    private void InitializeSmokeTest()
    {
        // Exact match against the parsed argument list, unlike the substring check for -nosplash
        // in IsSplashScreenEnabled.
        if (!System.Linq.Enumerable.Contains(_options.Arguments, "-smoke"))
            return;

        SmokeTestManager.Initialize(AppEnvironment.ExecutableDirectory, this);
    }

    private void InitializeCounters()
    {
    }

    /// <summary>
    /// Example: Description "5", Version "2.1" and Name "X" give three lines,
    /// "NetworkProtocolVersion: 5 ", "ProductType_Version: 2.1 " and "ProductType_Name: X", written
    /// to the logger named "!_System_!".
    /// </summary>
    private void LogProductInfo()
    {
        var info = ProductInfoSource.Current;
        if (info == null)
            return;
        var networkProtocolVersion = string.Format("NetworkProtocolVersion: {0} \n", info.Description);
        var productTypeVersionName = string.Format("ProductType_Version: {0} \nProductType_Name: {1}", info.Version, info.Name);
        var infoMsg = networkProtocolVersion + productTypeVersionName;
        LogHost.GetLogger2("!_System_!").LogInfo(infoMsg);
    }

    /// <summary>
    /// Static because _startupCompleted is static; returns at once if the event is already set,
    /// otherwise blocks up to StartupTimeoutMs and calls FailAndExit on timeout.
    /// </summary>
    private static void WaitForStartup()
    {
        // Приложение запущено, можно спокойно дождаться окончания.
        if (!_startupCompleted.WaitOne(StartupTimeoutMs))
            FailAndExit("Вероятно повис метод Construct либо метод Release у IAppConstructor. Убиваем приложение.");
    }

    private void LoadPlugins()
    {
        try
        {
            // Both paths run LoadServices; any exception, including one from the splash screen
            // itself, ends the process with code 1 through FailAndExit.
            if (IsSplashScreenEnabled)
                RunWithSplashScreen(LoadServices);
            else LoadServices();

            Logger.LogInfo("Загрузка плагинов прошла успешно.");
        }
        catch (System.Exception ex)
        {
            FailAndExit(ex, "Ошибка загрузки сервисов.");
        }
    }

    private void RegisterExternalPlugins()
    {
        try
        {
            InitializeExternalPlugins();

            Logger.LogInfo("Внешние плагины зарегистрированы.");
        }
        catch (System.Exception ex)
        {
            FailAndExit(ex, "Ошибка при регистрации внешних плагинов.");
        }
    }

    private void ConstructApplication()
    {
        try
        {
            // Sampling starts just before Construct so the monitor covers module construction.
            _performanceMonitor.StartSampling();
            Logger.LogInfo("Запускаем построение приложения.");
            _applicationModule.Construct(_serviceLocator);
            Logger.LogInfo("Запуск приложения.");
        }
        catch (System.Exception ex)
        {
            FailAndExit(ex, "Ошибка при построении подсистем приложения.");
        }
    }

    private void RunApplication()
    {
        try
        {
            _applicationModule.Run(this);
        }
        catch (System.Exception ex)
        {
            FailAndExit(ex, "Ошибка при запуске подсистем приложения.");
        }
    }

    public void Log(string message = "")
    {
        Log(0, message);
    }

    /// <summary>
    /// If startup never began, exitCode goes to CollectAndExit at once while _stateLock is held;
    /// otherwise startup is awaited before release. Each release step has its own catch so one
    /// failure doesn't skip the rest, and the finally always logs the stop and calls CollectAndExit
    /// with exitCode.
    /// </summary>
    public void Log(int exitCode, string message = "")
    {
        if (!string.IsNullOrEmpty(message))
        {
            Logger.LogInfo(string.Format("ShutDown, exitCode = {0}, message = {1}", exitCode, message));
        }

        lock (_stateLock)
        {
            if (!_isStarted)
            {
                AppHelpers.CollectAndExit(exitCode);
            }
            else
            {
                WaitForStartup();
            }
        }

        try
        {
            try
            {
                OnBeforeRelease(exitCode);
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex, "Не удалось выполнить BeforeRelease действия при остановке приложения.");
            }

            try
            {
                Logger.LogInfo("Начинается деинициализация...");
                // Marks this thread foreground so the runtime doesn't end the process while
                // Release and the disposals below still run on it.
                System.Threading.Thread.CurrentThread.IsBackground = false;
                _applicationModule.Release();
                // Unsubscribes before disposing the tracker so no AssemblyRegistered event reaches
                // a disposed tracker.
                _serviceLocator.AssemblyRegistered -= _assemblyLoadTracker.OnAssemblyRegistered;
                _assemblyLoadTracker.Dispose();
                // Only the static session is null-checked here; the shell comes from StartConsole
                // on this instance.
                if (_consoleSession != null)
                    _consoleSession.Stop();
                _consoleShell.Dispose();
                Logger.LogInfo("Деинициализация прошла успешно.");
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex, "Ошибка при освобождении ресурсов.");
            }

            try
            {
                OnAfterRelease();
            }
            catch (System.Exception ex) when (ex is System.Threading.ThreadAbortException || ex is System.Threading.ThreadInterruptedException)
            {
                SmokeTestManager.SetStatus(ApplicationStatus.Stopped);
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex, "Не удалось выполнить AfterRelease действия при остановке приложения.");
            }

            SmokeTestManager.SetStatus(ApplicationStatus.Stopped);
        }
        finally
        {
            Logger.LogInfo("Приложение остановлено.");
            AppHelpers.CollectAndExit(exitCode);
        }
    }

    /// <summary>
    /// Logs with the given message and exits with code 1, the code used for every startup failure
    /// in this class.
    /// </summary>
    private static void FailAndExit(System.Exception exception, string message)
    {
        Logger.LogException(exception, message);
        AppHelpers.CollectAndExit(1);
    }

    private static void FailAndExit(string message)
    {
        // Wraps the message in a GardalorException so it is logged as an exception, with an empty
        // context message.
        FailAndExit(new Gardalor.GardalorException(message), "");
    }

    private void LoadServices()
    {
        // Registration and build run in this order, each announced to _stateProvider first;
        // _moduleType is the static type chosen in GetOrCreate.
        _stateProvider.EnterRegisterStage();

        _serviceLocator.RegisterModules(_moduleType, this);

        _stateProvider.EnterBuildStage();
        _serviceLocator.BuildLocator();
    }

    /// <summary>
    /// Replaces any PluginHost set earlier through Host. A plugin whose Initialize throws is logged
    /// by name and skipped, and the remaining plugins still initialize.
    /// </summary>
    private void InitializeExternalPlugins()
    {
        _pluginHost = new PluginHost();
        foreach (var plugin in _serviceLocator.GetPlugins())
        {
            try
            {
                plugin.Initialize(_pluginHost);
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex, "Ошибка при инициализации внешнего плагина " + plugin.Name);
            }
        }
    }

    private static void RunWithSplashScreen(System.Action action)
    {
        // Show(false) leaves the screen up until Close; the finally closes it with a 500 ms fade
        // even when action throws, and the exception still reaches LoadPlugins.
        var screen = new System.Windows.SplashScreen(System.Reflection.Assembly.GetExecutingAssembly(), GetSplashScreenResource());
        screen.Show(false);
        try
        {
            action();
        }
        finally
        {
            screen.Close(System.TimeSpan.FromMilliseconds(500));
        }
    }

    /// <summary>
    /// Uses the UTC date: December 15 through 31 and January 1 through 20 give the holiday image;
    /// December 14 and January 21 give the standard one.
    /// </summary>
    private static string GetSplashScreenResource()
    {
        var now = System.DateTime.UtcNow;
        // From 15 dec to 21 jan
        if ((now.Month == 12 && 14 < now.Day) || (now.Month == 1 && now.Day < 21))
            return "core/images/ChristmasSplashScreen.png";

        return "core/images/SplashScreen.png";
    }

    /// <summary>
    /// Splash is off when options disable it, when the session isn't user-interactive, when the raw
    /// command line contains "-nosplash" anywhere, or in a test run.
    /// </summary>
    private bool IsSplashScreenEnabled
    {
        get
        {
            if (!_options.ShowSplashScreen || !System.Environment.UserInteractive)
                return false;

            if (System.Environment.CommandLine.Contains("-nosplash"))
                return false;

            if (AppEnvironment.IsTestRun)
                return false;

            try
            {
                // При запуске приложения как службы Windows бросится исключение.
                System.Console.Clear();
                // A successful Clear returns false, so the splash shows only when Clear throws.
                return false;
            }
            catch
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Reads the field once so a handler removed on another thread between the null check and the
    /// call can't cause a NullReferenceException.
    /// </summary>
    private void OnBeforeRelease(int exitCode)
    {
        var h = beforeRelease;
        h?.Invoke(exitCode);
    }

    private void OnAfterRelease()
    {
        var h = afterRelease;
        h?.Invoke();
    }

    private static void OnUnobservedTaskException(object sender, System.Threading.Tasks.UnobservedTaskExceptionEventArgs e)
    {
        LogHost.LogErrorMessage("Необработанное исключение TaskScheduler.UnobservedTaskException.\n" + string.Format("{0}", e.Exception));
        // Marks the exception observed so the runtime's unobserved-task policy does not escalate
        // it after logging.
        e.SetObserved();
    }

    private static void OnThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
    {
        LogHost.LogErrorMessage(string.Format("Необработанное исключение Application.ThreadException.\n{0}", e.Exception));
    }

    private static readonly object _instanceLock = new object();

    private static readonly System.Threading.ManualResetEvent _startupCompleted = new System.Threading.ManualResetEvent(false);

    /// <summary>
    /// Opens the error log file through the shell only on Windows, outside test runs, once an
    /// exception has been logged, and when debug params don't disable it.
    /// </summary>
    private static void OnErrorLogged(object sender, System.EventArgs e)
    {
        if (AppEnvironment.IsTestRun)
            return;

        if (!Log4NetLogger.ExceptionLogged)
            return;

        if (OperatingSystemExtensions.IsWindows(System.Environment.OSVersion) &&
            !Gardalor.DebugParams.Instance.DebugLoggerParams.DisableErrorLogOpening)
            System.Diagnostics.Process.Start(LogHost.GetLogFilePath("Error"));
    }

    /// <summary>
    /// The attribute lets this handler receive corrupted-state exceptions such as access violations
    /// on .NET Framework. The process exits with code 1 whether or not the runtime was terminating,
    /// and an exception object that isn't an Exception is not logged. If the handler itself throws,
    /// the process is killed with no further handlers.
    /// </summary>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    private static void OnUnhandledException(object sender, System.UnhandledExceptionEventArgs e)
    {
        try
        {
            var exception = e.ExceptionObject as System.Exception;
            if (exception != null)
            {
                LogHost.CaptureMemoryDump(exception);

                LogHost.LogException(exception, "Необработанное исключение в домене приложения.\n");
            }

            if (e.IsTerminating)
            {
                LogHost.LogErrorMessage("Аварийное завершение приложения из-за необработанного исключения в домене приложения.");
            }

            System.Environment.Exit(1);
        }
        catch (System.Exception)
        {
            // Упал сам обработчик. Больше никаких обработчиков.
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
    }
}
