/*
 * Routes Active Directory diagnostics to three loggers: a plain logger for exceptions and one-off
 * info, and two throttled loggers, one for general info and detail messages and one for
 * authentication messages. COM errors get readable text by looking up their HResult in a small
 * table, with a formatted unknown-error message as the fallback. All members are static, and the
 * loggers are created once, when the class is first used.
 */
using Gardalor.ActiveDirectory.Exceptions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

#pragma warning disable 1591
public class ActiveDirectoryLog
{
    private const string LoggerName = "ActiveDirectory";

    private static readonly Gardalor.IMcLogger _logger = LogHost.GetLogger2(LoggerName);
    private const string InfoLoggerName = "ActiveDirectory.Info";

    private static readonly ThrottledLogger _infoLogger =
        new ThrottledLogger(InfoLoggerName, 60000, false);

    private static readonly ThrottledLogger _authLogger =
        new ThrottledLogger($"{LoggerName}.Auth", 300000, false);

    // Не хватает прав для входа в систему, используя текущую учетную запись и правило аутентификации.
    public const int WrongCredentialsHResult = -2147023570;
    private const string WrongCredentialsMessage = "Error in  Active Directory. Wrong Credentials.";

    // Не удается связаться с доменом по любым поддерживаемым протоколам.
    public const int ServerUnavailableHResult = -2147016646;
    private const string ServerUnavailableMessage = "Error in  Active Directory. Server unavailable.";

    /// <summary>
    /// Maps the two known HResults to fixed messages. LogComException consults it, and any code not
    /// listed here gets the unknown-error format instead.
    /// </summary>
    private static readonly Dictionary<int, string> _errorMessages = new Dictionary<int, string>
    {
        { WrongCredentialsHResult, WrongCredentialsMessage },
        { ServerUnavailableHResult, ServerUnavailableMessage }
    };

    private const string UnknownErrorMessageFormat = "Error in  Active Directory. Unknown error, HResult={0}.";

    /// <summary>
    /// Logs at exception level with the unknown-error text, leaving the HResult slot without a
    /// value, since a general exception carries no COM code here.
    /// </summary>
    public static void LogUnknownError(Exception exception)
    {
        _logger.LogException(exception,
            string.Format(UnknownErrorMessageFormat, string.Empty));
    }

    public static void LogException(Exception exception, string message)
    {
        _logger.LogException(exception, message);
    }

    /// <summary>
    /// Example: ErrorCode -2147016646 gives the server-unavailable text, while an unlisted code
    /// such as 5 gives "...Unknown error, HResult=5.". Either way the entry is written at info
    /// level, not as an error.
    /// </summary>
    public static void LogComException(COMException exception)
    {
        if (!_errorMessages.TryGetValue(exception.ErrorCode, out var message))
        {
            message = string.Format(UnknownErrorMessageFormat, exception.ErrorCode);
        }

        _logger.LogInfoException(exception, message);
    }

    /// <summary>
    /// Uses the same throttled info logger as LogInfoWithDetail and passes the key along with the
    /// message.
    /// </summary>
    public static void LogInfo(string key, string message)
    {
        _infoLogger.LogInfoThrottled(key, message, false);
    }

    public static void LogErrorWithDetail(string key, Exception exception, string message)
    {
        _infoLogger.LogExceptionThrottled(key, exception, message, false);
    }

    public static void LogInfoMessage(string message)
    {
        _logger.LogInfo(message);
    }

    public static void LogInfoWithDetail(string key, string message)
    {
        _infoLogger.LogInfoThrottled(key, message, false);
    }

    /// <summary>
    /// Uses the separate auth logger, built with 300000 instead of 60000, so authentication
    /// messages go through their own throttled logger.
    /// </summary>
    public static void LogAuthInfo(string key, string message)
    {
        _authLogger.LogInfoThrottled(key, message, false);
    }
}
#pragma warning restore 1591
