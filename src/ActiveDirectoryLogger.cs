using Gardalor;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// Логгирует ошибки работы с каталогом Active Directory.
/// Доступны категории логгирования "ActiveDirectory" и "ActiveDirectory.Info".
/// </summary>
public class ActiveDirectoryLogger
{
    /// <summary>
    /// Категория логгирования.
    /// </summary>
    private const string LogCategory = "ActiveDirectory";

    /// <summary>
    /// Категория логгирования информационных сообщений.
    /// </summary>
    private const string InfoLogCategory = "ActiveDirectory.Info";

    /// <summary>
    /// Ошибочные данные (логин и пароль пользователя).
    /// </summary>
    private const string WrongCredentialsMessage = "Error in  Active Directory. Wrong Credentials.";

    /// <summary>
    /// Каталог не доступен.
    /// </summary>
    private const string ServerUnavailableMessage =
        "Error in  Active Directory. Server unavailable.";

    /// <summary>
    /// Неизвестная ошибка.
    /// </summary>
    private const string UnknownErrorMessageFormat =
        "Error in  Active Directory. Unknown error, HResult={0}.";

    /// <summary>
    /// Код ошибки COM: неверный логин или пароль пользователя.
    /// </summary>
    public const int WrongCredentialsHResult = -2147023570;

    /// <summary>
    /// Код ошибки COM: сервер каталога недоступен.
    /// </summary>
    public const int ServerUnavailableHResult = -2147016646;

    /// <summary>
    /// Экземпляр использующейся точки логгирования.
    /// </summary>
    private static readonly IMcLogger _logger =
        ErrorLogger.GetLogger("ActiveDirectory");

    /// <summary>
    /// Точка логгирования информационных сообщений.
    /// </summary>
    private static readonly ThrottledLogger _infoLogger =
        new ThrottledLogger("ActiveDirectory.Info", 60000, false);

    /// <summary>
    /// Сообщения для известных кодов ошибок каталога.
    /// </summary>
    private static readonly Dictionary<int, string> _knownErrors =
        new Dictionary<int, string>()
        {
            {WrongCredentialsHResult, WrongCredentialsMessage},
            {ServerUnavailableHResult, ServerUnavailableMessage}
        };

    /// <summary>
    /// Залогировать ошибку работы с каталогом.
    /// </summary>
    public static void LogUnknownError(Exception ex)
    {
        // The HResult slot is filled with an empty string because a general exception carries no
        // COM code.
        _logger.LogException(ex, string.Format(UnknownErrorMessageFormat, string.Empty));
    }

    /// <summary>
    /// Залогировать ошибку работы с каталогом.
    /// </summary>
    public static void LogError(Exception ex, string errorMessage)
    {
        _logger.LogException(ex, errorMessage);
    }

    /// <summary>
    /// Залогировать информацию о COM-ошибке.
    /// </summary>
    public static void LogComException(COMException ex)
    {
        string errorAbout;

        // The keys are the HResult constants above. Codes not in the map are logged with their
        // numeric value.
        if (!_knownErrors.TryGetValue(ex.ErrorCode, out errorAbout))
        {
            errorAbout = string.Format(UnknownErrorMessageFormat, ex.ErrorCode);
        }

        // COM errors go through LogInfoException rather than LogException, unlike the other error
        // paths.
        _logger.LogInfoException(ex, errorAbout);
    }

    /// <summary>
    /// Залогировать информационное сообщение с заголовком.
    /// </summary>
    public static void LogInfoTitled(string prefixMessage, string message)
    {
        // Goes through the throttled logger, so repeated messages may be suppressed.
        _infoLogger.LogInfoThrottled(prefixMessage, message, false);
    }

    /// <summary>
    /// Залогировать ошибку с информацией об исключении.
    /// </summary>
    public static void LogExceptionTitled(string prefixMessage, System.Exception ex, string message)
    {
        _infoLogger.LogExceptionThrottled(prefixMessage, ex, message, false);
    }

    /// <summary>
    /// Записать информационное сообщение в лог.
    /// </summary>
    public static void LogInfo(string message)
    {
        // Unlike LogInfoTitled, this path is not throttled.
        _logger.LogInfo(message);
    }
}
