/*
 * Lets any ILogFormatter log through its own Logger: each method first passes the text through
 * GetFormattedLogStr, then calls the IMcLogger method of the same name.
 */
using System;

/// <summary>
/// Обертка для логгера IMcLogger
/// </summary>
public static class LoggerExtensions
{
    public static void LogInfo(this ILogFormatter cp, string str)
    {
        cp.Logger.LogInfo(cp.GetFormattedLogStr(str));
    }

    public static void LogDebug(this ILogFormatter cp, string str)
    {
        cp.Logger.LogDebug(cp.GetFormattedLogStr(str));
    }

    public static void LogDebugException(this ILogFormatter cp, Exception ex,
        string str)
    {
        cp.Logger.LogDebugException(ex, cp.GetFormattedLogStr(str));
    }

    /// <summary>
    /// The exception object is forwarded unchanged and only the accompanying text is formatted, so
    /// the logger's own exception filtering still applies.
    /// </summary>
    public static void LogException(this ILogFormatter cp, Exception ex,
        string str)
    {
        cp.Logger.LogException(ex, cp.GetFormattedLogStr(str));
    }

    public static void LogError(this ILogFormatter cp,
        string str)
    {
        cp.Logger.LogError(cp.GetFormattedLogStr(str));
    }
}
