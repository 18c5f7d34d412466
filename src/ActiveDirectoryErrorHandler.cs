using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// Работа с AD
/// </summary>
public class ActiveDirectoryErrorHandler
{
    /// <summary>
    /// Errors go to this logger; informational messages go through the throttled InfoLog below.
    /// </summary>
    private const string LogName = "ActiveDirectory";

    private const string InfoLogName = "ActiveDirectory.Info";
    
    /// <summary>
    /// Лог с информацией AD
    /// </summary>
    private static readonly LogThrottler InfoLog = 
        new LogThrottler(InfoLogName, 60000, false);

    /// <summary>
    /// Ошибка "логин или пароль неверны"
    /// </summary>
    public const int WrongCredentialsHResult = -2147023570;

    /// <summary>
    /// Ошибка "Сервер недоступен на текущий момент"
    /// </summary>
    public const int ServerUnavailableHResult = -2147016646;

    private const string ActiveDirectoryProviderErrorMessage = "Error in  Active Directory. Wrong Credentials.";

    private const string ActiveDirectoryServerIsNotOperationalErrorMessage = 
        "Error in  Active Directory. Server unavailable.";

    private const string ActiveDirectoryUnknownErrorMessage = "Error in  Active Directory. Unknown error, HResult={0}.";


    /// <summary>
    /// Логирует ошибку AD
    /// </summary>
    /// <param name="exception">Вылетевшее исключение</param>
    public static void LogUnknownError(Exception exception)
    {
        // The format placeholder is filled with an empty string, so the message ends "HResult=."
        // because non-COM errors carry no code here.
        LogHost.GetLogger2(LogName).LogException(exception, string.Format(ActiveDirectoryUnknownErrorMessage, string.Empty));
    }
    
    /// <summary>
    /// Логирует ошибку AD
    /// </summary>
    /// <param name="exception">Вылетевшее исключение</param>
    /// <param name="argument">Дополнительная информация</param>
    public static void LogError(Exception exception, string argument)
    {
        LogHost.GetLogger2(LogName).LogException(exception, argument);
    }
    
    private static readonly Dictionary<int, string> LogErrorMessages = new Dictionary<int, string>
    {
        { WrongCredentialsHResult, ActiveDirectoryProviderErrorMessage },
        { ServerUnavailableHResult, ActiveDirectoryServerIsNotOperationalErrorMessage }
    };

    /// <summary>
    /// Логирует ошибку AD
    /// </summary>
    /// <param name="exception">Вылетевшее исключение</param>
    public static void LogComError(COMException exception)
    {
        string errorMessage;
        // Only the two known HResults get fixed messages; any other code is written into the
        // unknown-error template, e.g. "HResult=-2147016646" style values.
        if (!LogErrorMessages.TryGetValue(exception.ErrorCode, out errorMessage))
        {
            errorMessage = string.Format(ActiveDirectoryUnknownErrorMessage, exception.ErrorCode);
        }

        // Logged at info level with the exception, as COM errors here are treated as expected
        // conditions.
        LogHost.GetLogger2(LogName).LogInfoException(exception, errorMessage);
    }

    /// <summary>
    /// Логирует ошибку
    /// </summary>
    /// <param name="errorMessage">Ошибка</param>
    /// <param name="argument">Дополнительная информация</param>
    public static void LogInfo(string errorMessage, string argument)
    {
        InfoLog.LogInfo(errorMessage, argument, false);
    }
}
