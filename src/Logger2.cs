/*
 * Sets up log4net file logging for the process. The static constructor picks a log root from the
 * process name under the product common folder and a timestamped subfolder for this run. It trims
 * the root when it grows past the size limit, then creates the shared error and debug loggers and
 * writes startup system information. Named loggers live in one locked list, and each writes its
 * own rolling UTF-8 file named after the logger in the run folder. The static Log methods write
 * through the error logger (or the debug logger) and then trigger the cached disable-flag check.
 * Out-of-memory reports are throttled and end in the cleanup callback and a forced exit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;

using Gardalor;

public static class Logger2 {
    /// <summary>
    /// Created in the static constructor with no sinks of their own. All later loggers are linked
    /// to these two.
    /// </summary>
    private static readonly IMcLogger errorLogger;
    private static readonly IMcLogger debugLogger;

    private const string SYSTEM_LOGGER_NAME = "!_System_!";
    private const string ERROR_LOGGER_NAME = "Error";
    private const string DEBUG_LOGGER_NAME = "Debug";
    private const string DEFAULT_CONVERSION_PATTERN = "[%date Thread=%t]%n%message%n%n";

    /// <summary>
    /// Every lookup and creation locks this list. Logger names are unique within it, because
    /// CreateLogger returns early on a duplicate.
    /// </summary>
    private static readonly List<IMcLogger> loggers;
    private static readonly DateTime startTime;
    private static readonly string logFolderPath;
    public static readonly string LogDirectory;

    /// <summary>
    /// Null means not computed yet. The static constructor fills it at once, and DeepLoggingEnabled
    /// recomputes it only while it is null.
    /// </summary>
    private static bool? deepLogging;
    public static volatile bool IsSafeModeActive;

    private static string deepLoggingFlag;
    private static string disableLoggingFlag;
    private static bool? disableLogging;

    private static int? lastDumpTickCount;
    /// <summary>
    /// Starts at 0 and holds the Environment.TickCount of the last handled out-of-memory report.
    /// </summary>
    private static volatile int lastOutOfMemoryTickCount;

    public const string LogFolderPrefix = "Logs_";
    public const string FileDateFormat = "yyyy-MM-dd#HH_mm_ss";

    public static Action OutOfMemoryCleanup;

    static Logger2() {
        loggers = new List<IMcLogger>();
        startTime = DateTime.Now;
        logFolderPath = "";
        LogDirectory = "";

        deepLoggingFlag = "DeepLogging";
        disableLoggingFlag = "DisableLogging";

        // Any failure here leaves logFolderPath and LogDirectory empty. GetLogFilePath then yields
        // a bare "name.log" path relative to the current directory.
        try {
            string suffix = GetFolderSuffix();
            string logFolderName = string.Format("{0}{1}", LogFolderPrefix, suffix);

            logFolderPath = Path.Combine(AppFileNames.ProductCommonFolder, logFolderName);    // добавляем что-то типа .../Logs_D3/

            // Builds the format item "{0:yyyy-MM-dd#HH_mm_ss}". It turns startTime into a folder
            // name that sorts by start time.
            string strForm = @"{0:" + FileDateFormat + "}";

            // получаем полный путь к папке логов текущего запуска
            LogDirectory = Path.Combine(logFolderPath, //.../Logs_D3/
                string.Format(strForm, startTime));     //2019-03-20#17_07_20


            // Ограничиваем папку логов обьемом
            long maxSizeMB = GetLogSizeLimits().MaxLogSize * 1024L * 1024L;
            // The limit is in bytes, computed in long to avoid int overflow. For example,
            // MaxLogSize 500 gives 500 * 1024 * 1024 = 524,288,000 bytes.
            long curSize = GetLogFolderSize();
            if (curSize > maxSizeMB) {
                TrimLogFolder(curSize, maxSizeMB);
            }
        }
        catch (Exception) {
            // Что-то пошло не так
        }

        XmlDocument doc = new XmlDocument();
        // Configures only the root level DEBUG with no appenders. Each named logger gets its own
        // appender in CreateLogger.
        doc.LoadXml("<log4net><root><level value=\"DEBUG\"/></root></log4net>");   // заглушка
        XmlConfigurator.Configure(doc.DocumentElement);


        deepLogging = (AppEnvironment.IsEmulator || File.Exists(Path.Combine(AppEnvironment.ExecutableDirectory, deepLoggingFlag)));
        Log4NetLogger.OutOfMemoryOccurred += OnOutOfMemory;

        // Passes null sinks because errorLogger and debugLogger are still unassigned at this
        // point. These two must be created before any other logger so that later loggers receive
        // non-null sinks.
        CreateLogger(ERROR_LOGGER_NAME, DEFAULT_CONVERSION_PATTERN, null, null);
        errorLogger = FindOrCreateLogger(ERROR_LOGGER_NAME);

        CreateLogger(DEBUG_LOGGER_NAME, DEFAULT_CONVERSION_PATTERN, null, null);
        debugLogger = FindOrCreateLogger(DEBUG_LOGGER_NAME);

        // Created through FindOrCreateLogger, so unlike the two loggers above it is linked to the
        // error and debug loggers.
        var appLogger = FindOrCreateLogger(SYSTEM_LOGGER_NAME);

        var msg = string.Format("Program name: {0} \nProgram path: {1} \nProgram version: {2} \nLicense: {3} \nOS: {4} \nCLR version: {5} \nProcessors: {6}",
                AppEnvironment.ProcessName + " " + (Environment.Is64BitProcess ? "x64" : "x86"),
                AppEnvironment.ExecutableDirectory,
                System.Reflection.Assembly.GetExecutingAssembly().GetName().Version,
                "",
                Environment.OSVersion + " " + (Environment.Is64BitOperatingSystem ? "x64" : "x86"),
                Environment.Version + " (gcServer=" + System.Runtime.GCSettings.IsServerGC.ToString() + ")",
                Environment.ProcessorCount);
        appLogger.LogInfo(msg);

        var configStr = SystemInfoProvider.GetSystemInfo();
        appLogger.LogInfo(configStr);
    }

    /// <summary>
    /// True when running under the emulator or when a file named DeepLogging sits in the executable
    /// directory.
    /// </summary>
    public static bool DeepLoggingEnabled {
        get {
            if (deepLogging == null) {
                deepLogging = AppEnvironment.IsEmulator || File.Exists(Path.Combine(AppEnvironment.ExecutableDirectory, deepLoggingFlag));
            }
            return deepLogging == true;
        }
    }

    /// <summary>
    /// Checks once for a DisableLogging file next to the executable and caches the answer,
    /// including a negative one.
    /// </summary>
    public static bool DisableLoggingEnabled {
        get {
            if (disableLogging == null) {
                disableLogging = File.Exists(Path.Combine(AppEnvironment.ExecutableDirectory, disableLoggingFlag));
            }
            return disableLogging == true;
        }
    }

    /// <summary> Полный путь к файлу лога с заданным именем </summary>
    public static string GetLogFilePath(string name) {
        return Path.Combine(LogDirectory, string.Format("{0}.log", name));
    }

    public static string ReadLogText(string name) {
        return File.ReadAllText(GetLogFilePath(name));
    }

    /// <summary>
    /// Adds file lengths recursively through all subfolders. It throws if a folder vanishes or
    /// cannot be read, and the constructor's catch absorbs that.
    /// </summary>
    private static long GetDirectorySize(DirectoryInfo directory) {
        long filesSize = directory.GetFiles().Sum(fi => fi.Length);
        DirectoryInfo[] subDirectories = directory.GetDirectories();
        return filesSize + subDirectories.Sum(di => GetDirectorySize(di));
    }

    private static long GetLogFolderSize() {
        if (!Directory.Exists(logFolderPath)) {
            return 0L;
        }
        return GetDirectorySize(new DirectoryInfo(logFolderPath));
    }

    private static int CompareByCreationTime(DirectoryInfo first, DirectoryInfo second) {
        return first.CreationTime.CompareTo(second.CreationTime);
    }

    /// <summary>
    /// Lets LogFolderCleaner remove old files first, using the size it returns. Whole run folders
    /// are deleted only if that is not enough.
    /// </summary>
    private static void TrimLogFolder(long curSize, long maxSize) {
        curSize = LogFolderCleaner.RemoveOldFiles(curSize, maxSize, logFolderPath);
        if (curSize <= maxSize) {
            return;
        }
        DeleteOldLogFolders(curSize, maxSize);
    }

    /// <summary> Удаляет самые старые папки логов, пока размер превышает допустимый (последняя папка остается) </summary>
    private static void DeleteOldLogFolders(long curSize, long maxSize) {
        DirectoryInfo logFolder = new DirectoryInfo(logFolderPath);
        DirectoryInfo[] directories = logFolder.GetDirectories();
        Array.Sort(directories, CompareByCreationTime);
        // Folders are sorted oldest first, and i stops before the last index, so the newest folder
        // always survives. With 3 folders, at most indices 0 and 1 are deleted, and the loop stops
        // as soon as the running size drops to the limit.
        for (int last = directories.Length - 1, i = 0; curSize > maxSize && i < last; i++) {
            curSize -= GetDirectorySize(directories[i]);
            directories[i].Delete(true);
        }
    }

    private static string GetFolderSuffix() {
        string suffix = AppEnvironment.ProcessName;

        // Only the client process name gets a monitor suffix, so each monitor's client logs into
        // its own folder.
        if (IsClientProcess(suffix)) {
            suffix = GetMonitorSuffix(suffix);
        }

        return suffix;
    }

    /// <summary>
    /// Проверить, что это клиентский процесс
    /// </summary>
    /// <param name="curSuffix"></param>
    /// <returns></returns>
    private static bool IsClientProcess(string curSuffix) {
        return (curSuffix == ProcessNames.ClientProcessName);
    }

    /// <summary>
    /// Суффикс с номером монитора
    /// </summary>
    /// <param name="curSuffix"></param>
    /// <returns></returns>
    private static string GetMonitorSuffix(string curSuffix) {
        string suffix = curSuffix;
        var cmd = CommandLineArgs.Create();

        // A monitor number of -1 leaves the name unchanged. Otherwise monitor 2 turns "Name" into
        // "Name_2".
        if (cmd.MonitorNumber == -1)
            return suffix;

        suffix += string.Format("_{0}", cmd.MonitorNumber);
        return suffix;
    }

    /// <summary>
    /// Параметры логгирования
    /// </summary>
    /// <returns></returns>
    private static LogSizeLimits GetLogSizeLimits() {
        int maxLogSize = DebugParams.Instance.DebugLoggerParams.MaxLogSize;

        // Для мобильного и базового процесса размер лога не меньше 500 МБ
        if (ProcessNames.MobileProcessName == AppEnvironment.ProcessName || ProcessNames.BaseProcessName == AppEnvironment.ProcessName) {
            maxLogSize = Math.Max(maxLogSize, 500);
        }
        int maxFileSize = DebugParams.Instance.DebugLoggerParams.MaxFileSize;
        int maxRollBackups = DebugParams.Instance.DebugLoggerParams.MaxSizeRollBackups;

        return new LogSizeLimits(maxLogSize, maxFileSize, maxRollBackups);
    }

    public static void HandleUnexpectedException(Exception ex) {
        // Only SystemException subtypes other than OutOfMemoryException can trigger a dump.
        if (!(ex is SystemException) || ex is OutOfMemoryException) {
            return;
        }
        // Needs deep logging. Because lastDumpTickCount starts null, RestartIfTimeOver returns its
        // default true on the first qualifying call, so that call dumps at once. After that, a
        // dump is taken only when more than 60000 ms have passed since the last restart.
        if (deepLogging != true || !TimeUtils.RestartIfTimeOver(ref lastDumpTickCount, 60000, true)) {
            return;
        }
        AnalystSettingsRegistry.Current.GetDumpService().SaveDump(Path.Combine(LogDirectory, string.Format("McDump_{0}.dmp", DateTime.Now.Ticks)));
    }

    private static void OnOutOfMemory() {
        // IsTimeOver also returns true when the tick difference is negative, as after TickCount
        // wraps. So reports are handled at most once per 10 seconds, plus on wrap.
        if (!TimeUtils.IsTimeOver(lastOutOfMemoryTickCount, 10000)) {
            return;
        }

        lastOutOfMemoryTickCount = Environment.TickCount;
        errorLogger.LogInfo(string.Format("ERROR\r\n{0}", "OutOfMemoryException (Logger). Сбрасываем."));

        // Never returns to normal logging: ReleaseResources ends in the forced exit.
        ReleaseResources();
    }

    public static void ReleaseResources() {

        // An exception from the cleanup callback is logged, but it does not stop the forced exit
        // with code 1 below.
        try {
            if (OutOfMemoryCleanup != null) {
                OutOfMemoryCleanup();
            }
        }
        catch (Exception ex) {
            errorLogger.LogInfo("Неудачная попытка очистки ресурсов после OutOfMemoryException. " + ex);
        }
        ProcessExitHelper.ForceGarbageCollectAndExit(1);
    }

    /// <summary> Логгирует исключение в общий лог ошибок </summary>
    public static void LogException(Exception ex, string comment) {
        errorLogger.LogException(ex, comment);
        // Reading the flag after each write performs the one-time file check on first use.
        CheckDisableLogging();
    }

    private static void CheckDisableLogging() {
        _ = DisableLoggingEnabled;
    }

    /// <summary> Логгирует ошибку в общий лог ошибок </summary>
    public static void LogErrorMessage(string comment) {
        errorLogger.LogError(comment);
        CheckDisableLogging();
    }

    public static void LogError(string comment) => LogErrorMessage(comment);

    public static void LogMessage(string comment) {
        errorLogger.LogInfo(comment);
        CheckDisableLogging();
    }

    public static void LogWarning(string comment) => LogMessage(comment);

    public static void LogWarningMessage(string comment) => LogMessage(comment);

    public static void LogInfoException(Exception ex, string comment) {
        errorLogger.LogInfoException(ex, comment);
        CheckDisableLogging();
    }

    /// <summary> Логгирует в лог для отладочной информации </summary>
    public static void LogToDebugFile(string comment) {
        // Goes to the separate Debug file and, unlike the other methods, skips the disable-flag
        // check.
        debugLogger.LogDebug(comment);
    }

    public static void LogDebugMessage(string comment) {
        // Writes at debug level into the error log, not into the Debug file.
        errorLogger.LogDebug(comment);
        CheckDisableLogging();
    }

    public static void LogDebugMessage(Exception ex, string comment) {
        errorLogger.LogDebugException(ex, comment);
        CheckDisableLogging();
    }

    /// <summary> Создание логгера с заданным именем и форматом, связанного с общими логами ошибок и отладки </summary>
    public static void CreateLogger(string name, string conversionPattern) {
        // During the static constructor, this passes the error and debug loggers once they are
        // assigned.
        CreateLogger(name, conversionPattern, errorLogger, debugLogger);
    }

    /// <summary>
    /// Создание логгера с заданным именем и форматом
    /// </summary>
    private static void CreateLogger(string name, string conversionPattern, IMcLogger errorSink, IMcLogger debugSink) {
        // The Monitor lock is re-entrant, so FindOrCreateLogger can call in here while already
        // holding it.
        lock (loggers) {

            // Если логгер с таким именем существует - выйти
            if (loggers.Any(a => a.Name == name))
            {
                return;
            }
            var log4netLogger = LogManager.GetLogger(name);
            var logger = (log4net.Repository.Hierarchy.Logger)log4netLogger.Logger;

            // Устанавливаем паттерн для добавления символа переноса строки.
            // иначе запись идет в одну строку
            var patternLayout = new PatternLayout
            {
                ConversionPattern = conversionPattern
            };
            patternLayout.ActivateOptions();

            LogSizeLimits limits = GetLogSizeLimits();
            int maxLogRollBacks = limits.MaxSizeRollBackups;                            // максимальное кол-во логов
            // A MaxFileSize of 10 becomes the log4net size string "10MB".
            string maxLogSize = limits.MaxFileSize + "MB";                              // максимальный размер файла

            // Rolls by size under a fixed name: the current file is always name.log and older
            // files get numbered suffixes. MinimalLock opens the file only for each write, so
            // other processes can share it.
            var roller = new RollingFileAppender
            {
                Encoding = System.Text.Encoding.UTF8,
                Layout = patternLayout,
                AppendToFile = true,
                RollingStyle = RollingFileAppender.RollingMode.Size,
                MaxSizeRollBackups = maxLogRollBacks,
                MaximumFileSize = maxLogSize,
                StaticLogFileName = true,
                File = GetLogFilePath(name),
                LockingModel = new FileAppender.MinimalLock(),
                ImmediateFlush = true
            };

            // Activating the appender and attaching it to the log4net logger happen inside this
            // delegate. Nothing is opened here.
            Log4NetLogger args = new Log4NetLogger(name, delegate() {
                roller.ActivateOptions();
                logger.AddAppender(roller);
            }, errorSink, debugSink);

            loggers.Add(args);

        }
    }

    /// <summary>
    /// Создает логгер с заданным именем и форматом по умолчанию
    /// Подробнее о форматах можно посмотреть здесь : http://logging.apache.org/log4net/release/sdk/log4net.Layout.PatternLayout.html
    /// </summary>
    private static void CreateLogger(string name) {
        CreateLogger(name, DEFAULT_CONVERSION_PATTERN);
    }

    public static IMcLogger GetLogger(string name) => FindOrCreateLogger(name);

    public static IMcLogger GetLog(string name) => FindOrCreateLogger(name);

    /// <summary>
    /// Найти логгер по имени или создать его
    /// </summary>
    public static IMcLogger FindOrCreateLogger(string name) {
        lock (loggers) {
            foreach (var mcLogger in loggers) {
                if (mcLogger.Name == name) {
                    return mcLogger;
                }
            }

            // The second scan finds the logger just added. Null is returned only if neither scan
            // matches.
            CreateLogger(name);
            foreach (var mcLogger in loggers) {
                if (mcLogger.Name == name) {
                    return mcLogger;
                }
            }
        }
        return null;
    }

    public static IMcLogger ApplicationLogger {
        get {
            return FindOrCreateLogger("Application");
        }
    }

    public static IMcLogger AppConstructLogger {
        get {
            // The name starts with a space, so it is a different logger from "AppConstruct" and
            // writes to " AppConstruct.log".
            return FindOrCreateLogger(" AppConstruct");
        }
    }
}
