/*
 * Implements IMcLogMgr on top of LogHost by resolving three loggers named from a prefix plus
 * Error, Info and Debug. Errors and exceptions go to the error logger with a header line, and
 * debug methods write only when logging is not disabled and deep logging is enabled. An
 * OutOfMemoryException passed in triggers LogHost.ResetOnOutOfMemory, gated by a tick shared
 * across all instances.
 */
using Gardalor;

public class ProgramLogManager : IMcLogMgr
{
    private readonly IMcLogger _errorLogger;
    private readonly IMcLogger _infoLogger;
    private readonly IMcLogger _debugLogger;
    /// <summary>
    /// Static, so all instances share one reset timestamp, kept apart from LogHost's own.
    /// </summary>
    private static int _lastResetTick;
    /// <summary>
    /// With prefix Cam the loggers are CamError, CamInfo and CamDebug; GetLogger2 returns existing
    /// loggers, so managers with the same prefix share them.
    /// </summary>
    public ProgramLogManager(string prefix)
    {
        var errorLoggerName = prefix + "Error";
        _errorLogger = LogHost.GetLogger2(errorLoggerName);

        var infoLoggerName = prefix + "Info";
        _infoLogger = LogHost.GetLogger2(infoLoggerName);

        var debugLoggerName = prefix + "Debug";
        _debugLogger = LogHost.GetLogger2(debugLoggerName);
    }
    public void LogInfo(string info) => _infoLogger.LogInfo(info);
    public void LogException(System.Exception e, string info)
    {
        var message = string.Format("{0}\r\n{1}", info, e);
        _errorLogger.LogInfo("EXCEPTION" + "\r\n" + message);
        // Only an OutOfMemoryException, and only once IsTickTimeOver reports true for
        // _lastResetTick, reaches LogHost.ResetOnOutOfMemory.
        ResetIfOutOfMemory(e);
    }
    private static void ResetIfOutOfMemory(System.Exception exception)
    {
        if (!(exception is System.OutOfMemoryException))
            return;
        if (!DateTimeExtensions2.IsTickTimeOver(_lastResetTick, 10000))
            return;
        _lastResetTick = System.Environment.TickCount;
        LogHost.ResetOnOutOfMemory();
    }
    /// <summary>
    /// Errors are written at info level with an ERROR header line.
    /// </summary>
    public void LogError(string info) => _errorLogger.LogInfo("ERROR" + "\r\n" + info);
    public void LogDebug(string info)
    {
        // Debug output needs logging not disabled and deep logging enabled; both flags are cached
        // after their first check.
        if (LogHost.IsLoggingDisabled || !LogHost.IsDeepLoggingEnabled)
            return;
        var str = string.Format("{0}", info);
        _debugLogger.LogInfo("DEBUG" + "\r\n" + str);
    }
    public void LogDebugException(string info)
    {
        if (LogHost.IsLoggingDisabled || !LogHost.IsDeepLoggingEnabled)
            return;
        string str = string.Format("{0}", info);
        _debugLogger.LogInfo("DEBUG EXCEPTION" + "\r\n" + str);
    }
    public void LogDebugException(System.Exception e, string info)
    {
        if (LogHost.IsLoggingDisabled || !LogHost.IsDeepLoggingEnabled)
            return;
        var message = string.Format("{0}\r\n{1}", info, e);
        _debugLogger.LogInfo("DEBUG EXCEPTION" + "\r\n" + message);
        ResetIfOutOfMemory(e);
    }
    public void CreateLogger(string name, string pattern) => LogHost.CreateLogger(name, pattern);
    public void CreateLogger(string name)
    {
    }
    public IMcLogger GetLogger(string name) => LogHost.GetLogger2(name);
}
