/*
 * Static logging helpers for Active Directory failures. COM errors are looked up by ErrorCode to
 * get a fixed message, or else an "unknown" message that carries the code, and are logged at info
 * level. Other errors go straight to the category logger. Several methods pass a caller-supplied
 * type string to one of two FloodLimiter instances.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Gardalor;

public class ActiveDirectoryLog
{
    private const string AD_CATEGORY_NAME = "ActiveDirectory";

    private const string AD_CATEGORY_NAME_INFO = "ActiveDirectory.Info";

    private const string AD_ERR_WRONG_CREDENTIALS = "Error in  Active Directory. Wrong Credentials.";

    private const string AD_ERR_SERVER_UNAVAILABLE = "Error in  Active Directory. Server unavailable.";

    private const string AD_ERR_MESSAGE_UNKNOWN = "Error in  Active Directory. Unknown error, HResult={0}.";

    /// <summary>
    /// Period given to the info FloodLimiter: 1000 * 60 = 60000.
    /// </summary>
    private const int AD_INFO_PERIOD = 1000 * 60;

    private static readonly IMcLogger Log = ErrorLogger.GetSimpleLog(AD_CATEGORY_NAME);
    private static readonly FloodLimiter InfoWrongCredentialsLogger = new FloodLimiter(AD_CATEGORY_NAME_INFO, AD_INFO_PERIOD, false);
    /// <summary>
    /// Built from the HResult constants declared below; constants are compile-time values, so
    /// declaring them after this initializer is fine.
    /// </summary>
    private static readonly Dictionary<int, string> KnownComErrorsMessages = new Dictionary<int, string>
    {
        { WrongCredentialsHResult, AD_ERR_WRONG_CREDENTIALS },
        { ServerUnavailableHResult, AD_ERR_SERVER_UNAVAILABLE },
    };

    public const int WrongCredentialsHResult = -2147023570;
    public const int ServerUnavailableHResult = -2147016646;

    public static void LogUnknownError(Exception ex)
    {
        Log.LogException(ex, string.Format(AD_ERR_MESSAGE_UNKNOWN, ""));
    }

    public static void LogError(Exception ex, string message)
    {
        Log.LogException(ex, message);
    }

    public static void LogComError(COMException ex)
    {
        if (!KnownComErrorsMessages.TryGetValue(ex.ErrorCode, out var message))
        {
            // For example, an unlisted code 5 gives "Error in  Active Directory. Unknown error,
            // HResult=5.".
            message = string.Format(AD_ERR_MESSAGE_UNKNOWN, ex.ErrorCode);
        }

        Log.LogInfoException(ex, message);
    }

    /// <summary>
    /// LogExceptionWithContext and LogInfoDetails use this same InfoWrongCredentialsLogger, so all
    /// three share one limiter and its 60000 period.
    /// </summary>
    public static void LogLimitedOnceInfo(string type, string message)
    {
        InfoWrongCredentialsLogger.LogOnce(type, message, false);
    }

    public static void LogExceptionWithContext(string type, Exception ex, string message)
    {
        InfoWrongCredentialsLogger.LogOnce(type, ex, message, false);
    }

    public static void LogInfo(string message)
    {
        Log.LogInfo(message);
    }

    public static void LogInfoDetails(string type, string message)
    {
        InfoWrongCredentialsLogger.LogOnce(type, message, false);
    }

    public static void LogAuthInfo(string type, string message)
    {
        AuthErrorLimitTimePeriod.LogOnce(type, message, false);
    }

    /// <summary>
    /// Separate limiter for auth messages, with period 1000 * 60 * 5 = 300000. It is initialized
    /// last in textual order, but it is only read inside LogAuthInfo.
    /// </summary>
    private static readonly FloodLimiter AuthErrorLimitTimePeriod = new FloodLimiter("ActiveDirectory.Auth", 1000 * 60 * 5, false);
}
