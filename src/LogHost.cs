/*
 * Hosts the process-wide log4net setup: on first use it picks a per-component log root and a
 * session subfolder named from the start time, trims old sessions when the root exceeds the
 * configured size, builds a log4net repository, and creates the Error and Debug loggers before
 * writing a system-information entry. Named loggers are kept in one locked list and created on
 * demand by GetLogger2, each writing through its own size-rolling UTF-8 file in the session
 * folder. The static logging methods forward to the Error logger and then load the disable-logging
 * flag. Out-of-memory events from NamedLogger pass a tick check, then run an optional cleanup
 * callback and hand off to ProcessHelper.CollectGarbageAndExit.
 */
using System;
using System.Xml;
using Gardalor;
using Gardalor.Util;
using log4net.Repository.Hierarchy;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Runtime;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Layout;

public static class LogHost
{
    #region Константы

    public const string RepositoryName = "main";

    /// <summary>
    /// Created in the static constructor and shared by every static log method; loggers made
    /// through the public CreateLogger receive both as their error and debug loggers.
    /// </summary>
    private static readonly IMcLogger _errorLogger;
    private static readonly IMcLogger _debugLogger;

    private const string SystemLoggerName = "!_System_!";
    private const string ErrorLoggerName = "Error";
    private const string DebugLoggerName = "Debug";

    private const string DefaultPattern = "[%date Thread=%t]%n%message%n%n";
    public const string LogsFolderPrefix = "Logs_";
    public const string SessionFolderFormat = @"yyyy-MM-dd#HH_mm_ss";

    /// <summary>
    /// Registry of all named loggers, guarded by locking on the list itself; names stay unique
    /// because CreateLogger returns early on a duplicate.
    /// </summary>
    private static readonly List<IMcLogger> _loggers = new List<IMcLogger>();
    /// <summary>
    /// Captured once at type initialization and formatted with SessionFolderFormat, so a start at
    /// 14:05:09 gives a session folder name ending in #14_05_09.
    /// </summary>
    private static readonly DateTime _startTime = DateTime.Now;
    /// <summary>
    /// Root holding one subfolder per session for this component; it is what size trimming measures
    /// and deletes from.
    /// </summary>
    private static readonly string _logsFolder = "";
    public static readonly string LogDirectory = "";
    #endregion

    private static bool? _isDeepLoggingEnabled;

    /// <summary>
    /// Cached after the first read; true when the licence check passed or a file named DeepLogging
    /// sits beside the executable. The static constructor fills the cache eagerly.
    /// </summary>
    public static bool IsDeepLoggingEnabled =>
        (_isDeepLoggingEnabled ?? (_isDeepLoggingEnabled = AppEnvironment.IsLicenceCheckPassed || File.Exists(Path.Combine(AppEnvironment.ExecutableDirectory, _deepLoggingFileName)))) == true;

    public static volatile bool IsResetting;

    private static string _deepLoggingFileName = "DeepLogging";
    private static string _disableLoggingFileName = "DisableLogging";
    private static bool? _isLoggingDisabled;

    /// <summary>
    /// Checked once, for a DisableLogging file beside the executable, and cached in
    /// _isLoggingDisabled for the rest of the process.
    /// </summary>
    public static bool IsLoggingDisabled => (_isLoggingDisabled ?? (_isLoggingDisabled = File.Exists(Path.Combine(AppEnvironment.ExecutableDirectory, _disableLoggingFileName)))) == true;

    private static int? _lastDumpTick;
    /// <summary>
    /// Environment.TickCount value of the last out-of-memory reset, compared with the 10000
    /// interval in OnOutOfMemory.
    /// </summary>
    private static volatile int _lastResetTick;

    /// <summary>
    /// Optional callback run by ResetOnOutOfMemory; an exception from it is logged, not rethrown.
    /// </summary>
    public static Action OutOfMemoryCleanup;

    public static string GetLogFilePath(string name) => Path.Combine(LogDirectory, string.Format("{0}.log", name));
    public static string ReadLogFile(string name) => File.ReadAllText(GetLogFilePath(name));

    #region Управление размером логов

    private static long GetDirectorySize(DirectoryInfo directory)
    {
        // Sums file lengths at this level and recurses into every subfolder, so the result is the
        // full byte size of the tree.
        long bytecount = directory.GetFiles().Sum(fi => fi.Length);
        DirectoryInfo[] directories = directory.GetDirectories();
        return bytecount + directories.Sum(di => GetDirectorySize(di));
    }
    private static long GetLogsFolderSize()
    {
        if (!Directory.Exists(_logsFolder))
            return 0;

        var info = new DirectoryInfo(_logsFolder);
        return GetDirectorySize(info);
    }
    private static int CompareByCreationTime(DirectoryInfo x, DirectoryInfo y) => x.CreationTime.CompareTo(y.CreationTime);
    /// <summary>
    /// First lets LogFolderCleaner remove files, then deletes whole session folders only if the
    /// remaining size is still above the limit.
    /// </summary>
    private static void TrimLogs(long currentSize, long maxSize)
    {
        var remainingSize = LogFolderCleaner.RemoveOldFiles(currentSize, maxSize, _logsFolder);
        if (remainingSize <= maxSize)
            return;
        // The size passed on is the size left after file removal.
        DeleteOldestSessions(remainingSize, maxSize);
    }
    private static void DeleteOldestSessions(long currentSize, long maxSize)
    {
        var info = new DirectoryInfo(_logsFolder);
        DirectoryInfo[] array = info.GetDirectories();
        Array.Sort(array, CompareByCreationTime);
        // Folders are sorted oldest first and the loop stops before the last index, so the newest
        // folder is never deleted; with three folders only indices 0 and 1 can go, and deletion
        // stops as soon as the running size drops to maxSize or below.
        for (int last = array.Length - 1, i = 0; currentSize > maxSize && i < last; ++i)
        {
            currentSize -= GetDirectorySize(array[i]);
            array[i].Delete(true);
        }
    }

    #endregion

    /// <summary>
    /// Инициализация Loggerа - Начальные настройки.
    /// </summary>
    static LogHost()
    {
        // Any failure while building paths or trimming is caught and ignored, so the log4net setup
        // below still runs.
        try
        {
            string componentName = GetComponentName();
            string relative = LogsFolderPrefix + componentName;
            // A component name X gives a root named Logs_X under the base folder, and LogDirectory
            // is a start-time subfolder of that root.
            _logsFolder = Path.Combine(MacroscopPaths.MacroscopFolderPath, relative);
            string sessionFolderPattern = "{0:" + SessionFolderFormat + "}";
            LogDirectory = Path.Combine(_logsFolder, string.Format(sessionFolderPattern, _startTime));

            // MaxLogSize is in megabytes: 500 becomes 500 * 1024 * 1024 = 524,288,000 bytes.
            long bytes = GetLogSettings().MaxLogSize * 1024L * 1024L;
            long logFolderSize = GetLogsFolderSize();
            if (logFolderSize > bytes)
                TrimLogs(logFolderSize, bytes);
        }
        catch (Exception)
        {
        }
        var document = new XmlDocument();
        // The root level is DEBUG, so the repository passes every level from Debug upward to the
        // appenders.
        document.LoadXml("<log4net><root><level value=\"DEBUG\"/></root></log4net>");
        var xmlElement = document.DocumentElement;
        // The repository must exist before any CreateLogger call, since CreateLogger looks it up
        // by RepositoryName and casts it to Hierarchy.
        XmlConfigurator.Configure(LoggerManager.CreateRepository(RepositoryName), xmlElement);

        _isDeepLoggingEnabled = AppEnvironment.IsLicenceCheckPassed || File.Exists(Path.Combine(AppEnvironment.ExecutableDirectory, _deepLoggingFileName));
        NamedLogger.OutOfMemory += OnOutOfMemory;

        // Null error and debug loggers are passed because these two loggers are the ones being
        // created.
        CreateLogger(ErrorLoggerName, DefaultPattern, null, null);
        _errorLogger = GetLogger2(ErrorLoggerName);
        CreateLogger(DebugLoggerName, DefaultPattern, null, null);
        _debugLogger = GetLogger2(DebugLoggerName);
        // Runs last so that the System logger it creates gets the Error and Debug loggers as its
        // helpers.
        LogSystemInfo();
    }
    private static string GetComponentName()
    {
        var name = AppEnvironment.ExecutableName;

        if (!IsClient(name))
            return name;

        // Client processes get the monitor number appended, so monitor 2 yields name_2 and each
        // monitor's client logs get their own root; -1 means no number was given.
        return AppendMonitorNumber(name);
    }
    private static bool IsClient(string name) => name == ComponentNames.ClientComponentName;
    private static string AppendMonitorNumber(string componentName)
    {
        var name = componentName;
        var lcmd = CommandLineArgs.Create();
        if (lcmd.MonitorNumber == -1)
            return name;

        name += $"_{lcmd.MonitorNumber}";
        return name;
    }

    #region Параметры логгера
    private static RollingLogSettings GetLogSettings()
    {
        int maxLogSize = DebugParams.Instance.DebugLoggerParams.MaxLogSize;
        // Server and base components get at least 500 MB of total log space: a configured 200
        // becomes 500, while 800 stays 800.
        if (ComponentNames.ServerComponentName == AppEnvironment.ExecutableName || ComponentNames.BaseComponentName == AppEnvironment.ExecutableName)
            maxLogSize = Math.Max(maxLogSize, 500);

        int maxFileSize = DebugParams.Instance.DebugLoggerParams.MaxFileSize;
        int maxRollback = DebugParams.Instance.DebugLoggerParams.MaxSizeRollBackups;
        return new RollingLogSettings(maxLogSize, maxFileSize, maxRollback);
    }
    #endregion
    #region События

    // ReSharper disable once UnusedMember.Global
    public static void CaptureMemoryDump(Exception ex)
    {
        switch (ex)
        {
            // OutOfMemoryException is matched first because it is itself a SystemException, so it
            // skips the dump; exceptions outside SystemException fall through with no action.
            case OutOfMemoryException _:
                break;
            case SystemException _:
                // Reads the cached field directly, which the static constructor has already set;
                // the dump also depends on ResetTickIfExpired with _lastDumpTick and 60000.
                if (_isDeepLoggingEnabled == true && DateTimeExtensions2.ResetTickIfExpired(ref _lastDumpTick, 60000, true))
                {
                    // DateTime.Now.Ticks in the name keeps successive dump files apart.
                    var file = Path.Combine(LogDirectory, string.Format("McDump_{0}.dmp", DateTime.Now.Ticks));
                    ApplicationHost.CoreServices.GetDiagnostics().WriteMemoryDump(file);
                }
                break;
        }
    }
    /// <summary>
    /// Subscribed to NamedLogger.OutOfMemory in the static constructor.
    /// </summary>
    private static void OnOutOfMemory()
    {
        // While IsTickTimeOver reports false for _lastResetTick, repeated events return here
        // without logging or resetting.
        if (!DateTimeExtensions2.IsTickTimeOver(_lastResetTick, 10000))
            return;

        _lastResetTick = Environment.TickCount;
        _errorLogger.LogInfo($"ERROR\r\n{"OutofmemoryeException (Logger).Reset."}");
        ResetOnOutOfMemory();
    }
    public static void ResetOnOutOfMemory()
    {
        try
        {
            OutOfMemoryCleanup?.Invoke();
        }
        catch (Exception ex)
        {
            _errorLogger.LogInfo("Unsuccessful attempt to clean resource after OutOfMemoryException. " + ex);
        }
        // Reached whether or not the cleanup callback threw.
        ProcessHelper.CollectGarbageAndExit(1);
    }
    public static void LogException(Exception exception, string message = "")
    {
        _errorLogger.LogException(exception, message);
        // Each static log call touches IsLoggingDisabled afterwards, so the flag file is read on
        // the first call and cached; the write itself does not consult the flag.
        EnsureLoggingFlagLoaded();
    }
    public static void LogException(Exception exception) => LogException(exception, string.Empty);
    private static void EnsureLoggingFlagLoaded() => _ = IsLoggingDisabled;
    public static void LogError(string message)
    {
        _errorLogger.LogError(message);
        EnsureLoggingFlagLoaded();
    }
    public static void LogErrorMessage(string message) => LogError(message);
    public static void LogMessage(string message) => LogInfo(message);
    public static void LogInfo(string message)
    {
        _errorLogger.LogInfo(message);
        EnsureLoggingFlagLoaded();
    }
    public static void LogWarning(string message) => LogInfo(message);
    // ReSharper disable once UnusedMember.Global
    public static void LogDebugMessage(string message) => _debugLogger.LogDebug(message);
    public static void LogDebug(string message)
    {
        _errorLogger.LogDebug(message);
        EnsureLoggingFlagLoaded();
    }
    public static void LogDebugException(Exception exception, string message)
    {
        _errorLogger.LogDebugException(exception, message);
        EnsureLoggingFlagLoaded();
    }
    public static void CreateLogger(string name, string pattern) => CreateLogger(name, pattern, _errorLogger, _debugLogger);
    /// <summary>
    /// Duplicate names return early, so the first pattern registered for a name is the one kept.
    /// </summary>
    private static void CreateLogger(string name, string pattern, IMcLogger errorLogger, IMcLogger debugLogger)
    {
        var loggerName = name;
        lock (_loggers)
        {
            if (_loggers.Any(l => l.Name == loggerName))
                return;

            // Creates the logger in the named repository; the hierarchy lookup below returns that
            // same logger as a concrete Logger so an appender can be added.
            log4net.LogManager.GetLogger(RepositoryName, loggerName);
            var hierarchy = (Hierarchy)log4net.LogManager.GetRepository(RepositoryName);
            var logger = (Logger)hierarchy.GetLogger(loggerName);
            var layout = new PatternLayout { ConversionPattern = pattern };
            layout.ActivateOptions();

            RollingLogSettings settings = GetLogSettings();
            var maxSizeRollBackups = settings.MaxSizeRollBackups;
            // Configured sizes are megabytes; 10 becomes the log4net size string 10MB.
            var maximumFileSize = settings.MaxFileSize + "MB";

            // Appends to a fixed file name.log in the session folder, rolling by size up to
            // MaxSizeRollBackups backups; MinimalLock holds the file only while writing and
            // ImmediateFlush writes each event through.
            var rollingFileAppender = new RollingFileAppender
            {
                Encoding = Encoding.UTF8,
                Layout = layout,
                AppendToFile = true,
                RollingStyle = RollingFileAppender.RollingMode.Size,
                MaxSizeRollBackups = maxSizeRollBackups,
                MaximumFileSize = maximumFileSize,
                StaticLogFileName = true,
                File = GetLogFilePath(loggerName),
                LockingModel = new FileAppender.MinimalLock(),
                ImmediateFlush = true
            };

            // The appender is activated and attached only when NamedLogger invokes this callback,
            // so constructing the logger opens no file.
            var newLogger = new NamedLogger(loggerName,
                () =>
                {
                    rollingFileAppender.ActivateOptions();
                    logger.AddAppender(rollingFileAppender);
                }, errorLogger, debugLogger);

            _loggers.Add(newLogger);
        }
    }
    private static void CreateLogger(string name) => CreateLogger(name, DefaultPattern);
    public static IMcLogger GetLogger2(string name)
    {
        // Monitor locks are re-entrant, so the nested CreateLogger call below can take the same
        // lock on this thread.
        lock (_loggers)
        {
            foreach (var log in _loggers)
            {
                var logName = log.Name;

                if (logName == name)
                    return log;
            }
            // Unknown names are created with DefaultPattern and then found by the second scan;
            // ApplicationLogger, for one, creates Application.log on first use.
            CreateLogger(name);
            foreach (var log in _loggers)
            {
                var logName = log.Name;

                if (logName == name)
                    return log;
            }
        }
        return null;
    }

    public static IMcLogger ApplicationLogger => GetLogger2("Application");
    public static IMcLogger SystemLogger => GetLogger2(SystemLoggerName);
    // ReSharper disable once UnusedMember.Global
    public static IMcLogger AppConstructLogger => GetLogger2(" AppConstruct");

    private static void LogSystemInfo()
    {
        // Collects process and OS bitness, versions, processor count and UTC offset into one entry
        // written to the System logger.
        var prc64 = Environment.Is64BitProcess ? "x64" : "x86";
        var os64 = Environment.Is64BitOperatingSystem ? "x64" : "x86";
        var os = Environment.OSVersion;
        var sb = "Program name: " + AppEnvironment.ExecutableName + " " + prc64 + " " + "\nProgram path: " + AppEnvironment.ExecutableDirectory + " " + "\n" +
            $"Program version: {Assembly.GetExecutingAssembly().GetName().Version} " + "\n" +
            "License: " + "\n" +
            $"OS: {os} {os64} " + "\n" +
            $"CLR version: {Environment.Version} (gcServer={GCSettings.IsServerGC}) " + "\n" +
            $"Processors: {Environment.ProcessorCount} " + "\n" +
            $"TimeZone (UTC offset): {TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now)}";
        GetLogger2(SystemLoggerName).LogInfo(sb);
    }

    #endregion
}
