using System;
using System.IO;
using System.Text;

internal static class LoggerFactory
{
    private const int MaxFileSizeMb = 2;

    private const int MaxBackupCount = 5;

    public static global::Gardalor.IMcLogger CreateLogger(string logName)
    {
        try
        {
            // This makes sure the named logger exists in the default repository before it is cast
            // to the hierarchy Logger.
            log4net.LogManager.GetLogger(logName);
            log4net.Repository.Hierarchy.Hierarchy hierarchy = (log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository();
            log4net.Repository.Hierarchy.Logger logger = (log4net.Repository.Hierarchy.Logger)hierarchy.GetLogger(logName);
            // The layout writes the message only, with no timestamp or level, so the file holds
            // just the JSON text built in WriteEntry.
            log4net.Appender.RollingFileAppender appender = CreateRollingFileAppender(logName, "%message");
            // The appender is activated and attached only when the delegate is invoked, not at
            // creation. A failure here gives a null logger, and later writes through it are caught
            // by the callers' handlers.
            return new Log4NetLogger(logName, delegate
            {
                appender.ActivateOptions();
                logger.AddAppender(appender);
            }, null, null);
        }
        catch (Exception ex)
        {
            TelemetryLog.LogException(ex, $"Can't create logger {logName}");
            return null;
        }
    }

    public static string GetLogFilePath(string logName)
    {
        // All system logs share the Logs_System folder, and the file name is the log name.
        string path = AppFileNames.ProductCommonFolder;
        return Path.Combine(Path.Combine(path, "Logs_System"), $"{logName}.log");
    }

    private static log4net.Appender.RollingFileAppender CreateRollingFileAppender(string logName, string conversionPattern)
    {
        log4net.Layout.PatternLayout val = new log4net.Layout.PatternLayout
        {
            ConversionPattern = conversionPattern
        };
        val.ActivateOptions();
        // Files roll at 2 MB with five backups, so each log uses at most about 12 MB on disk.
        string maximumFileSize = $"{MaxFileSizeMb}MB";
        string file = global::LoggerFactory.GetLogFilePath(logName);
        return new log4net.Appender.RollingFileAppender
        {
            Encoding = Encoding.UTF8,
            Layout = val,
            AppendToFile = true,
            RollingStyle = log4net.Appender.RollingFileAppender.RollingMode.Size,
            MaxSizeRollBackups = MaxBackupCount,
            MaximumFileSize = maximumFileSize,
            StaticLogFileName = true,
            File = file,
            LockingModel = new log4net.Appender.FileAppender.MinimalLock(),
            ImmediateFlush = true
        };
    }
}
