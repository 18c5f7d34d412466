/*
 * Extension methods that let any ILogFormatter write at info, debug, error or exception level.
 * Each passes the message through the formatter's GetFormattedLogStr and hands the result, with
 * the exception where given, to the matching method of its Logger2.
 */
using System;

public static class LoggerExtensions
{
    public static void LogInfo(
      this ILogFormatter formatter,
      string message)
    {
      formatter.Logger2.LogInfo(formatter.GetFormattedLogStr(message));
    }

    public static void LogDebug(
      this ILogFormatter formatter,
      string message)
    {
      formatter.Logger2.LogDebug(formatter.GetFormattedLogStr(message));
    }

    public static void LogDebugException(
      this ILogFormatter formatter,
      Exception ex,
      string message)
    {
      formatter.Logger2.LogDebugException(ex, formatter.GetFormattedLogStr(message));
    }

    public static void LogException(
      this ILogFormatter formatter,
      Exception ex,
      string message)
    {
      formatter.Logger2.LogException(ex, formatter.GetFormattedLogStr(message));
    }

    public static void LogError(
      this ILogFormatter formatter,
      string message)
    {
      formatter.Logger2.LogError(formatter.GetFormattedLogStr(message));
    }
}
