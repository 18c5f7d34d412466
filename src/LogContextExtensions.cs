/*
 * Extension methods that let any ILogFormatter log through its own Logger. Each one passes the
 * message through GetFormattedLogStr and calls the same-level method on that logger. Exceptions
 * are passed on unchanged, and only the text is formatted.
 */
using System;

public static class LogContextExtensions
{
    public static void LogInfoWithContext(this ILogFormatter formatter, String message)
    {
        formatter.Logger.LogInfo(formatter.GetFormattedLogStr(message));
    }

    public static void LogDebugWithContext(this ILogFormatter formatter, String message)
    {
        formatter.Logger.LogDebug(formatter.GetFormattedLogStr(message));
    }

    public static void LogDebugExceptionWithContext(this ILogFormatter formatter, Exception exception, String message)
    {
        formatter.Logger.LogDebugException(exception, formatter.GetFormattedLogStr(message));
    }

    public static void LogExceptionWithContext(this ILogFormatter formatter, Exception exception, String message)
    {
        formatter.Logger.LogException(exception, formatter.GetFormattedLogStr(message));
    }

    public static void LogErrorWithContext(this ILogFormatter formatter, String message)
    {
        formatter.Logger.LogError(formatter.GetFormattedLogStr(message));
    }
}
