/*
 * Sets up per-run log4net file logs and hands out named loggers. Each run writes into its own
 * timestamped folder under a per-executable logs folder, and the oldest run folders are deleted
 * while the total size is over the configured limit. AppLog builds the shared Error and Debug
 * loggers first; every logger created later through the public path is wired to them.
 * SplitLogManager sends messages to three loggers derived from an application name. An
 * OutOfMemoryException reported to either class can end the process through ReleaseResources.
 * PerformanceMonitor2 appends one line of process memory and load figures per minute to a
 * "Performance" log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime;
using System.Security.Principal;
using System.IO;
using System.Text;
using System.Timers;
using System.Xml;
using Gardalor;
using Gardalor.ClientServer;

/// <summary>
/// Static hub holding the logger registry and the run's log paths; its static constructor does all
/// setup before any member can be used.
/// </summary>
public static class AppLog
{
    /// <summary>
    /// Assigned once in the static constructor; the Error logger itself is created with no error or
    /// debug logger attached, because it is the sink the others report to.
    /// </summary>
    private static readonly IMcLogger s_ErrLogger = null;
    private static readonly IMcLogger s_DebugLogger = null;

    /// <summary>
    /// Name of the logger that receives the startup summary written by the static constructor.
    /// </summary>
    private const string s_AppLogName = "!_System_!";
    private const string s_ErrorLogName = "Error";
    private const string s_DebugLogName = "Debug";

    /// <summary>
    /// Each entry gets a line with the date and thread id, then the message, then a blank line.
    /// </summary>
    private const string s_LoggerPattern = "[%date Thread=%t]%n%message%n%n";


    /// <summary>
    /// Registry of every logger created so far; all reads and writes happen under a lock on this
    /// list.
    /// </summary>
    private static readonly List<IMcLogger> s_Loggers = new List<IMcLogger>();
    private static readonly DateTime s_CreateDate = DateTime.Now;
    /// <summary>
    /// Remains empty if path setup fails, in which case GetLogFilePath returns a bare relative
    /// "name.log".
    /// </summary>
    private static readonly string s_LogsFolder = string.Empty;
    private static readonly string s_FileName = string.Empty;

    /// <summary>
    /// Caches the result of the deep-logging marker check; the static constructor fills it, so the
    /// lazy branch in the getter normally never runs.
    /// </summary>
    private static bool? s_InitializeDebugLoggers;
    public static volatile bool LoggingReady = false;

    private static string s_StartParamDebug = "DeepLogging";

    private static string s_StartParamDisable = "DisableLogging";

    /// <summary>
    /// Caches the result of the disable-logging marker check.
    /// </summary>
    private static bool? s_InitializedDebug;
    /// <summary>
    /// Tick of the last crash dump, used to space dumps 60000 ms apart.
    /// </summary>
    private static int? s_LastDumpCreationTick;
    /// <summary>
    /// Volatile because the OOM handler can run on whichever thread raised the event.
    /// </summary>
    private static volatile int s_last_out_of_memory_tick;

    public const string LogFolderPrefix = "Logs_";
    /// <summary>
    /// Underscores stand in for colons so the run folder name is a valid file name.
    /// </summary>
    public const string LogFolderDateFormat = "yyyy-MM-dd#HH_mm_ss";

    /// <summary>
    /// Optional hook invoked by ReleaseResources just before the process exits.
    /// </summary>
    public static Action ResourceReleaseHandler;

    /// <summary>
    /// True when the override is enabled or a file named DeepLogging sits next to the executable;
    /// the file is checked only once, so adding it later has no effect until restart.
    /// </summary>
    public static bool DeepLoggingEnabled
    {
        get
        {
            if (!s_InitializeDebugLoggers.HasValue)
            {
                s_InitializeDebugLoggers = AppEnvironment.IsOverrideEnabled || File.Exists(Path.Combine(AppEnvironment.ExecutableDirectory, s_StartParamDebug));
            }

            return s_InitializeDebugLoggers == true;
        }
    }

    /// <summary>
    /// True when a file named DisableLogging sits next to the executable; it is read once and
    /// cached for the rest of the process.
    /// </summary>
    public static bool LoggingDisabled
    {
        get
        {
            if (!s_InitializedDebug.HasValue)
            {
                s_InitializedDebug = File.Exists(Path.Combine(AppEnvironment.ExecutableDirectory, s_StartParamDisable));
            }

            return s_InitializedDebug == true;
        }
    }

    /// <summary>
    /// Возвращает лог файл
    /// </summary>
    /// <returns>Строку с лог файлом</returns>
    public static string GetLogFilePath(string logName)
    {
        // Places each logger's file inside the current run folder, for example
        // RunFolder\Debug.log.
        return Path.Combine(s_FileName, $"{logName}.log");
    }

    /// <summary>
    /// Возвращает лог файл
    /// </summary>
    /// <returns>Строку с лог файлом</returns>
    public static string ReadLogText(string logName)
    {
        // Reads the whole file; File.ReadAllText throws when it does not exist yet.
        return File.ReadAllText(GetLogFilePath(logName));
    }

    #region WorkWithLogs

    /// <summary>
    /// Recursively adds up the lengths of all files in the directory and in every subdirectory.
    /// </summary>
    private static long DirSizeInBytes(DirectoryInfo directory)
    {
        long size = directory.GetFiles().Sum(fi => fi.Length);

        DirectoryInfo[] subDirs = directory.GetDirectories();
        return size + subDirs.Sum(di => DirSizeInBytes(di));
    }

    /// <summary>
    /// Integer division truncates, so 100.9 MB reports as 100 and does not exceed a limit of 100.
    /// </summary>
    private static long GetLogsSizeInMb()
    {
        if (!Directory.Exists(s_LogsFolder))
            return 0;

        return DirSizeInBytes(new DirectoryInfo(s_LogsFolder)) / 1024 / 1024;
    }

    /// <summary>
    /// Deletes the run folder with the earliest creation time; returns false when one or no
    /// subfolder is left, which also ends the pruning loop.
    /// </summary>
    private static bool DeleteEarliestLogsFolder()
    {
        var logsFolder = new DirectoryInfo(s_LogsFolder);
        var logdirs = logsFolder.GetDirectories();
        if (logdirs.Length <= 1)
            return false;

        DateTime minDate = logdirs[0].CreationTime;
        DirectoryInfo directoryInfo = logdirs[0];
        for (int i = 1; i < logdirs.Length; i++)
        {
            if (logdirs[i].CreationTime < minDate)
            {
                minDate = logdirs[i].CreationTime;
                directoryInfo = logdirs[i];
            }
        }

        // Recursive delete; a failure here propagates to the static constructor's catch and stops
        // pruning.
        directoryInfo.Delete(true);
        return true;
    }

    #endregion

    /// <summary>
    /// Order matters: paths and pruning first, then the log4net root, then the Error and Debug
    /// loggers, and only then any logger built through the public overload.
    /// </summary>
    static AppLog()
    {
        s_LogsFolder = "";
        s_FileName = "";
        s_StartParamDebug = "DeepLogging";
        s_StartParamDisable = "DisableLogging";

        // Any failure here leaves the paths at whatever was assigned before it, possibly empty.
        try
        {
            s_LogsFolder = Path.Combine(StartupArgs.CommonMacroscopDirectory,
                $"{LogFolderPrefix}{AppEnvironment.ExecutableName}");
            // Builds the composite format "{0:yyyy-MM-dd#HH_mm_ss}" so the folder is named after
            // the creation time.
            var format = "{0:" + LogFolderDateFormat + "}";
            s_FileName = Path.Combine(s_LogsFolder, string.Format(format, s_CreateDate));
            var maxLogsSize = AppHelpers.AppConfig.GetDebugLogConfig().DebugLogFolderMaxSize;
            // The empty loop body is intentional: it keeps deleting the oldest folder until the
            // size fits or only one folder is left.
            while (GetLogsSizeInMb() > maxLogsSize && DeleteEarliestLogsFolder())
            {
            }
        }
        catch (Exception)
        {
            // ignored
        }

        var doc = new XmlDocument();
        // Sets the root level to DEBUG so every level reaches the appenders attached to individual
        // loggers.
        doc.LoadXml("<log4net><root><level value=\"DEBUG\"/></root></log4net>");
               
        log4net.Config.XmlConfigurator.Configure(doc.DocumentElement);

        s_InitializeDebugLoggers = AppEnvironment.IsOverrideEnabled || File.Exists(Path.Combine(AppEnvironment.ExecutableDirectory, "DeepLogging"));

        // Subscribes before any logger exists so an OOM raised inside logging is handled from the
        // start.
        Log4NetLogger.OutOfMemoryOccurred += OnOutOfMemoryExceptionHandlers;

        // Error and Debug get null error and debug loggers; both fields must be set before
        // GetLogger2 creates anything else, because later loggers receive them.
        CreateLogger(s_ErrorLogName, s_LoggerPattern, null, null);
        s_ErrLogger = GetLogger2(s_ErrorLogName);

        CreateLogger(s_DebugLogName, s_LoggerPattern, null, null);
        s_DebugLogger = GetLogger2(s_DebugLogName);

        // Not yet registered, so GetLogger2 creates it through the public overload with the Error
        // and Debug loggers attached.
        var appLogger = GetLogger2(s_AppLogName);

        var constructionInfo =
            $"Program name: {AppEnvironment.ExecutableName + " " + (Environment.Is64BitProcess ? "x64" : "x86")} \n" +
            $"Program path: {AppEnvironment.ExecutableDirectory} \nProgram version: {Assembly.GetExecutingAssembly().GetName().Version} \n" +
            $"License: {""} \n" +
            $"OS: {Environment.OSVersion + " " + (Environment.Is64BitOperatingSystem ? "x64" : "x86")} \n" +
            $"CLR version: {Environment.Version + $" (gcServer={GCSettings.IsServerGC})"} \n" +
            $"Processors: {Environment.ProcessorCount}";

        appLogger.LogInfo(constructionInfo);
    }

    /// <summary>
    /// Only non-OOM SystemExceptions with deep logging on produce a dump, gated by a 60000 ms tick
    /// timer; the tick in the file name keeps dump names distinct.
    /// </summary>
    public static void WriteCrashDump(Exception e)
    {
        if (e is SystemException && !(e is OutOfMemoryException))
        {
            if (s_InitializeDebugLoggers == true && AppHelpers.RefreshNullableTickTimer(ref s_LastDumpCreationTick, 60000d, true))
            {
                //Не записываем в лог Logger-а, чтобы не было циклического счетчика
                var dumpPath = Path.Combine(s_FileName, $@"McDump_{DateTime.Now.Ticks}.dmp");

                AppHelpers.PlatformServices.GetCrashHandler().CreateFullMemoryDump(dumpPath);
            }
        }
    }

    /// <summary>
    /// Throttled to once per 10000 ms, then logs to Error and calls ReleaseResources, which
    /// terminates the process.
    /// </summary>
    private static void OnOutOfMemoryExceptionHandlers()
    {
        // Не более 10 сек.
        if (!AppHelpers.IsTickIntervalElapsed(s_last_out_of_memory_tick, 10000))
        {
            return;
        }

        // Recorded before logging, so an OOM raised while writing this entry is dropped by the
        // throttle.
        s_last_out_of_memory_tick = Environment.TickCount;

        s_ErrLogger.LogInfo($"ERROR\r\n{"OutOfMemoryException (Logger). Сбрасываем."}");
        ReleaseResources();
    }

    /// <summary>
    /// Runs the release hook, logs any exception it throws, and then calls CollectAndExit(1) in
    /// every case.
    /// </summary>
    public static void ReleaseResources()
    {
        try
        {
            ResourceReleaseHandler?.Invoke();
        }
        catch (Exception ex)
        {
            s_ErrLogger.LogInfo("Неудачная попытка очистки ресурсов после OutOfMemoryException. " + ex);
        }
        AppHelpers.CollectAndExit(1);
    }

    public static void LogExceptionWithReport(Exception e, string info)
    {
        s_ErrLogger.LogException(e, info);
        LogErrorOutput();
    }

    /// <summary>
    /// Reading LoggingDisabled here only triggers and caches the marker-file check.
    /// </summary>
    private static void LogErrorOutput()
    {
        var t = LoggingDisabled;
    }

    public static void LogErrorMessage(string info)
    {
        s_ErrLogger.LogError(info);
        LogErrorOutput();
    }

    /// <summary>
    /// Goes to the Debug logger, while the other Log methods write to Error.
    /// </summary>
    public static void LogDebugOnly(string info)
    {
        s_DebugLogger.LogDebug(info);
    }

    public static void LogDebugMessage(string info)
    {
        s_ErrLogger.LogDebug(info);
        LogErrorOutput();
    }

    public static void LogDebugMessage(Exception e, string info)
    {
        s_ErrLogger.LogDebugException(e, info);
        LogErrorOutput();
    }

    /// <summary>
    /// Public path: new loggers report their own errors and debug output to the shared Error and
    /// Debug loggers.
    /// </summary>
    public static void CreateLogger(string loggerName, string loggerPattern)
    {
        CreateLogger(loggerName, loggerPattern, s_ErrLogger, s_DebugLogger);
    }

    /// <summary>
    /// When the name is already registered, it returns without change, so the first pattern used
    /// for a name wins.
    /// </summary>
    private static void CreateLogger(string loggerName, string loggerPattern, IMcLogger errorLogger, IMcLogger debugLogger)
    {
        var loggerInfo = new { LoggerName = loggerName };

        lock (s_Loggers)
        {
            var log = new { Logger = (log4net.Repository.Hierarchy.Logger) null };

            if (s_Loggers.Any(_ => _.Name == loggerInfo.LoggerName))
                return;

            log4net.ILog logOut = log4net.LogManager.GetLogger(loggerInfo.LoggerName);
            // The default repository is cast to Hierarchy so an appender can be attached to the
            // logger directly.
            log4net.Repository.Hierarchy.Hierarchy hierarchy = (log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository();

            log = new
            {
                Logger = hierarchy.GetLogger(loggerInfo.LoggerName) as log4net.Repository.Hierarchy.Logger
            };

            var patternLayout = new log4net.Layout.PatternLayout()
            {
                ConversionPattern = loggerPattern
            };

            patternLayout.ActivateOptions();

            var logConfig = AppHelpers.AppConfig.GetDebugLogConfig();
            var max = logConfig.MaxSizeRollBackups;
            // For example, a MaxFileSize of 10 becomes "10MB", which the appender rolls at.
            var sizeMb = $"{logConfig.MaxFileSize}MB";

            // Rolls by size, keeping the configured number of backups; MinimalLock opens the file
            // only for each write, and ImmediateFlush writes every entry through at once.
            var roll = new log4net.Appender.RollingFileAppender()
            {
                Encoding = Encoding.UTF8,
                Layout = patternLayout,
                AppendToFile = true,
                RollingStyle = log4net.Appender.RollingFileAppender.RollingMode.Size,
                MaxSizeRollBackups = max,
                MaximumFileSize = sizeMb,
                StaticLogFileName = true,
                File = GetLogFilePath(loggerInfo.LoggerName),
                LockingModel = new log4net.Appender.FileAppender.MinimalLock(),
                ImmediateFlush = true
            };

            // Activating the appender and attaching it to the log4net logger are wrapped in a
            // callback for Log4NetLogger rather than done here.
            var loggerstr = new Log4NetLogger(loggerInfo.LoggerName, () =>
            {
                roll.ActivateOptions();
                log.Logger.AddAppender(roll);
            }, errorLogger, debugLogger);

            s_Loggers.Add(loggerstr);
        }
    }

    private static void CreateLogger(string loggerName)
    {
        CreateLogger(loggerName, s_LoggerPattern);
    }

    /// <summary>
    /// Looks the name up and creates the logger when it is missing; the nested lock in CreateLogger
    /// is re-entered on the same thread, and the second scan finds the new entry.
    /// </summary>
    public static IMcLogger GetLogger2(string loggerName)
    {
        lock (s_Loggers)
        {
            foreach (var logger in s_Loggers)
            {
                if (logger.Name == loggerName)
                    return logger;
            }

            CreateLogger(loggerName);

            foreach (var logger in s_Loggers)
            {
                if (logger.Name == loggerName)
                    return logger;
            }
        }

        return null;
    }

    public static IMcLogger ApplicationLogger
    {
        get { return GetLogger2("Application"); }
    }

    public static IMcLogger AppConstructLogger
    {
        // The name includes the leading space, so it is a different logger from "AppConstruct" and
        // its file name starts with a space.
        get { return GetLogger2(" AppConstruct"); }
    }
}

/// <summary>
/// Sends messages to three loggers named after the application; debug output is written only when
/// deep logging is on and logging is not disabled.
/// </summary>
public class SplitLogManager : IMcLogMgr
{
    private readonly IMcLogger s_ErrLogger = null;
    private readonly IMcLogger s_InfoLogger = null;
    private readonly IMcLogger s_DebugLogger = null;

    /// <summary>
    /// Static, so the 10-second OOM throttle is shared by every instance.
    /// </summary>
    private static int s_last_out_of_memory_tick;

    public SplitLogManager(string appName)
    {
        // For appName "Server", the loggers are ServerError, ServerInfo and ServerDebug, each with
        // its own file.
        var appErorName = appName + "Error";
        s_ErrLogger = AppLog.GetLogger2(appErorName);

        var appInfoName = appName + "Info";
        s_InfoLogger = AppLog.GetLogger2(appInfoName);

        var appDebugName = appName + "Debug";
        s_DebugLogger = AppLog.GetLogger2(appDebugName);
    }

    public void LogInfo(string info)
    {
        s_InfoLogger.LogInfo(info);
    }

    /// <summary>
    /// Written at Info level under an EXCEPTION header, then checked for OutOfMemoryException.
    /// </summary>
    public void LogException(Exception e, string info)
    {
        var exceptionInfo = $"{info}\r\n{e}";
        s_ErrLogger.LogInfo($"EXCEPTION\r\n{exceptionInfo}");
        LogErrorOutput(e);
    }

    /// <summary>
    /// Only an OutOfMemoryException has an effect: at most once per 10000 ms it calls
    /// AppLog.ReleaseResources, which exits the process.
    /// </summary>
    private static void LogErrorOutput(Exception e)
    {
        if (e is OutOfMemoryException)
        {
            // Не более 10 сек.
            if (!AppHelpers.IsTickIntervalElapsed(s_last_out_of_memory_tick, 10000))
            {
                return;
            }

            s_last_out_of_memory_tick = Environment.TickCount;

            AppLog.ReleaseResources();
        }
    }

    public void LogError(string info)
    {
        s_ErrLogger.LogInfo($"ERROR\r\n{info}");
    }

    /// <summary>
    /// The disable marker is checked first, so it overrides deep logging.
    /// </summary>
    public void LogDebug(string info)
    {
        if (AppLog.LoggingDisabled)
            return;

        if (!AppLog.DeepLoggingEnabled)
            return;

        var infoData = $"{info}";

        s_DebugLogger.LogInfo($"DEBUG\r\n{infoData}");
    }

    /// <summary>
    /// This variant carries no exception object, so it never triggers OOM handling.
    /// </summary>
    public void LogDebugException(string info)
    {
        if (AppLog.LoggingDisabled)
            return;

        if (!AppLog.DeepLoggingEnabled)
            return;

        var infoData = $"{info}";

        s_DebugLogger.LogInfo($"DEBUG EXCEPTION\r\n{infoData}");
    }

    /// <summary>
    /// The OOM check runs only after both gates, so with deep logging off an OutOfMemoryException
    /// passed here is ignored.
    /// </summary>
    public void LogDebugException(Exception e, string info)
    {
        if (AppLog.LoggingDisabled)
            return;

        if (!AppLog.DeepLoggingEnabled)
            return;

        var exceptionInfo = $"{info}\r\n{e}";

        s_DebugLogger.LogInfo($"DEBUG EXCEPTION\r\n{exceptionInfo}");

        LogErrorOutput(e);
    }

    public void CreateLogger(string name, string pattern)
    {
        AppLog.CreateLogger(name, pattern);
    }

    public void CreateLogger(string name)
    {
    }

    /// <summary>
    /// Creates the logger on first request, using the default pattern.
    /// </summary>
    public IMcLogger GetLogger(string name)
    {
        return AppLog.GetLogger2(name);
    }
}

/// <summary>
/// Writes a one-minute sample of process memory, CPU, network and thread figures to the
/// "Performance" log.
/// </summary>
public class PerformanceMonitor2
{
    private IPeriodicTimer m_Timer = null;
    private IMcLogger m_logger = null;

    /// <summary>
    /// Does nothing when performance counters are disabled; the timer is created on the first call
    /// and only restarted after that.
    /// </summary>
    public void StartSampling()
    {
        if (DebugParams.Instance.DebugServerParams.DisablePerformanceCounters)
            return;

        if (m_Timer == null)
        {
            var span = new TimeSpan(0, 1, 0);
            m_Timer = AppHelpers.PlatformServices.GetDispatcherScheduler().ScheduleCallback(span, SDKCommon.DefaultPluginDispatcherPriority, MonitorTick, AppHelpers.ActiveConfigurator);
        }
        m_Timer.Start();
    }

    /// <summary>
    /// Guarded by the same flag as StartSampling.
    /// </summary>
    public void StopSampling()
    {
        if (DebugParams.Instance.DebugServerParams.DisablePerformanceCounters)
            return;

        m_Timer.Stop();
    }

    /// <summary>
    /// Creates the logger and writes the column header on this instance's first tick; exceptions
    /// are logged rather than rethrown, so the timer keeps running.
    /// </summary>
    void WriteCounters()
    {
        try
        {
            if (m_logger == null)
            {
                // The "%m%n" pattern writes only the message, which is why every row begins with
                // its own DateTime.Now.
                AppLog.CreateLogger("Performance", "%m%n");
                m_logger = AppLog.GetLogger2("Performance");
                // The first five columns are separated by tabs and the last three by spaces,
                // matching the data rows below.
                m_logger.LogInfo($"{"Date/Time"}\t" + $"{"CPU,%"}\t"
                    + $"{"Ntw,%"}\t" + $"{"Prv,Mb"}\t"
                    + $"{"Vrt,Mb"}\t" + $"{"WrkSet,Mb"} " + $"{"GC,Mb"} {"Thrds"}");
            }

            using (var process = Process.GetCurrentProcess())
            {
                if (PerformanceMonitor.IsRunning)
                {
                    // Falls back to a default PerformanceServerInfo when the monitor is running
                    // but has no current sample.
                    var serverInfo = PerformanceMonitor.CurrentInfo ?? new PerformanceServerInfo();

                    // Byte counts are truncated to whole MB, for example 157286400 bytes gives
                    // 150; GC.GetTotalMemory(false) does not force a collection.
                    m_logger.LogInfo($"{DateTime.Now}\t" + $"{serverInfo.AvgCPU}\t" +
                                                      $"{serverInfo.NetworkLoad}\t" + $"{(process.PrivateMemorySize64 / 1024 / 1024)}\t" +
                                                      $"{(process.VirtualMemorySize64 / 1024 / 1024)}\t" + $"{(process.WorkingSet64 / 1024 / 1024)} " +
                                                      $"{(GC.GetTotalMemory(false) / 1024 / 1024)} " + $"{serverInfo.ThreadsCount}");
                }
                else
                {
                    // Without the monitor, CPU and network are written as 0 and the thread count
                    // comes from the process itself.
                    m_logger.LogInfo($"{DateTime.Now}\t" + $"{0}\t" + $"{0}\t" + $"{(process.PrivateMemorySize64 / 1024 / 1024)}\t" +
                                                      $"{(process.VirtualMemorySize64 / 1024 / 1024)}\t" + $"{(process.WorkingSet64 / 1024 / 1024)} " +
                                                      $"{(GC.GetTotalMemory(false) / 1024 / 1024)} " + $"{process.Threads.Count}");
                }
            }
        }
        catch (Exception ex)
        {
            // Reported to the Error log with empty info text.
            AppLog.LogExceptionWithReport(ex, "");
        }
    }

    /// <summary>
    /// Timer callback fired every minute by the scheduler.
    /// </summary>
    void MonitorTick(object sender, EventArgs e)
    {
        WriteCounters();
    }
}
