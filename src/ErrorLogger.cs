using System;
using Gardalor;

/// <summary>
/// The error log as the older callers name it: each call writes through LogHost.
/// </summary>
public static class ErrorLogger
{
    public static bool IsLoggingDisabled => LogHost.IsLoggingDisabled;

    public static bool IsDebugEnabled => LogHost.IsDeepLoggingEnabled;

    public static IMcLogger Logger => LogHost.ApplicationLogger;

    public static IMcLogger MainLogger => LogHost.ApplicationLogger;

    public static IMcLogger GetLogger(string name) => LogHost.GetLogger2(name);

    public static IMcLogger For(string name) => LogHost.GetLogger2(name);

    public static void LogException(Exception exception, string message) => LogHost.LogException(exception, message);

    public static void LogHandledExceptionEx(Exception exception, string message) => LogHost.LogException(exception, message);

    public static void Log(Exception exception, string message) => LogHost.LogException(exception, message);

    public static void Error(Exception exception, string message) => LogHost.LogException(exception, message);

    public static void Exception(Exception exception, string message) => LogHost.LogException(exception, message);

    public static void Error(string message) => LogHost.LogError(message);

    public static void LogError(Exception exception, string message) => LogHost.LogException(exception, message);

    public static void LogError(string message) => LogHost.LogError(message);

    public static void LogWarning(string message) => LogHost.LogWarning(message);

    public static void LogWarning(Exception exception, string message) => LogHost.LogException(exception, message);

    public static void Warn(string message) => LogHost.LogWarning(message);

    public static void LogInfo(string message) => LogHost.LogInfo(message);

    public static void LogDebug(string message) => LogHost.LogDebug(message);
}
