/*
 * Builds named log4net loggers, each writing to its own size-rolled UTF-8 file under the
 * Logs_System folder. CreateLogger looks the logger up in the "main" repository and prepares an
 * appender. It then gives NamedLogger an action that activates the appender and attaches it to
 * that logger; NamedLogger decides when that action runs. Any failure is reported to TelemetryLog
 * and yields null.
 */
using System;
using System.IO;
using System.Text;
using Gardalor;
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;

internal static class LoggerFactory
{
    /// <summary>
    /// Each file rolls at 2 MB, and at most five older files are kept beside the active one.
    /// </summary>
    private const int _MaxLogFileSizeMb = 2;
    private const int _MaxLogFilesCount = 5;

    public static IMcLogger CreateLogger(string name)
    {
        try
        {
            log4net.ILog initialLogger = LogManager.GetLogger("main", name);
            Hierarchy hierarchy = (Hierarchy)LogManager.GetRepository("main");
            Logger realLogger = (Logger)hierarchy.GetLogger(name);

            RollingFileAppender appender = InitializeAppender(name, "%message");
            Action addAppender = () =>
            {
                appender.ActivateOptions();
                realLogger.AddAppender(appender);
            };
            return new NamedLogger(name, addAppender, null, null);
        }
        catch (Exception exc)
        {
            TelemetryLog.LogException(exc, "Can't create logger " + name);
            return null;
        }
    }

    /// <summary>
    /// For example, "SystemInfo" maps to Logs_System/SystemInfo.log inside
    /// MacroscopPaths.MacroscopFolderPath.
    /// </summary>
    public static string GetPathToLog(string name)
    {
        return Path.Combine(Path.Combine(MacroscopPaths.MacroscopFolderPath,
            "Logs_System"), name + ".log");
    }

    /// <summary>
    /// Creates a file appender
    /// </summary>
    /// <param name="fileName">file name</param>
    /// <param name="pattern">output pattern </param>
    private static RollingFileAppender InitializeAppender(string fileName, 
        string pattern)
    {
        // Create log file pattern 
        PatternLayout patternLayout = new PatternLayout();
        // The "%message" pattern writes only the message text, with no timestamp, level or line
        // break added.
        patternLayout.ConversionPattern = pattern;
        patternLayout.ActivateOptions();

        // Create max file size in megabytes
        string maxFileSize = _MaxLogFileSizeMb.ToString() + "MB";

        string fullFileName = GetPathToLog(fileName);

        RollingFileAppender appender = new RollingFileAppender();
        appender.Encoding = Encoding.UTF8;
        appender.Layout = patternLayout;
        appender.AppendToFile = true;
        appender.RollingStyle = RollingFileAppender.RollingMode.Size;
        appender.MaxSizeRollBackups = _MaxLogFilesCount;
        appender.MaximumFileSize = maxFileSize;
        // The active file keeps its fixed name, and rolled copies get numbered suffixes.
        appender.StaticLogFileName = true;

        appender.File = fullFileName;
        // MinimalLock opens the file only for each write, so other processes can reach it in
        // between. With immediate flush, each entry is flushed to the file at once.
        appender.LockingModel = new FileAppender.MinimalLock();
        appender.ImmediateFlush = true;
        return appender;
    }
}
