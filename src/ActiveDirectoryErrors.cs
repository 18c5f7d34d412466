/// <summary>
/// Holds the Active Directory HResult constants and the logging entry points for directory errors.
/// Plain errors and info go to the logger named ActiveDirectory. Source-tagged messages go through
/// a throttler created with a 60000 ms interval. COM exceptions are logged at info level, with a
/// message looked up from a small HResult table or built from the numeric code.
/// </summary>
public class ActiveDirectoryErrors {
    private const string LoggerName = "ActiveDirectory";

    private const string InfoLoggerCode = "ActiveDirectory.Info";
    private const string WrongCredentialsMessage = "Error in  Active Directory. Wrong Credentials.";
    private const string ServerUnavailableMessage = "Error in  Active Directory. Server unavailable.";
    private const string UnknownErrorMessageFormat = "Error in  Active Directory. Unknown error, HResult={0}.";

    /// <summary>
    /// These two codes are matched in CreateDirectoryEntry and are the keys of ErrorMessages.
    /// </summary>
    public const int WrongCredentialsHResult = -2147023570;
    public const int ServerUnavailableHResult = -2147016646;
    
    public static void LogError(System.Exception exception) {
        // Formats the unknown-error text with an empty code, so the message ends in "HResult=.".
        Logger.LogException(exception, string.Format(UnknownErrorMessageFormat, string.Empty));
    }

    public static void LogErrorWithMessage(System.Exception exception, string message) {
        Logger.LogException(exception, message);
    }

    public static void LogComException(System.Runtime.InteropServices.COMException exception) {
        string message;

        // An unlisted code falls back to the format with the number filled in, e.g. -5 gives
        // "...Unknown error, HResult=-5.".
        if (!ErrorMessages.TryGetValue(exception.ErrorCode, out message)) {
            message = string.Format(UnknownErrorMessageFormat, exception.ErrorCode);
        }

        // Logged as info, not error, even though an exception is attached.
        Logger.LogInfoException(exception, message);
    }

    public static void LogInfoMessage(string source, string message) {
        InfoLogger.LogInfo(source, message, false);
    }

    public static void LogErrorWithSource(string source, System.Exception exception, string message) {
        // Passes false as the final argument, as LogInfoMessage does.
        InfoLogger.LogExceptionThrottled(source, exception, message, false);
    }

    public static void LogInfo(string message) {
        Logger.LogInfo(message);
    }

    /// <summary>
    /// Static fields initialize in textual order. ErrorMessages depends only on compile-time
    /// constants, so its position after the loggers is safe.
    /// </summary>
    private static readonly Gardalor.IMcLogger Logger = LogHost.GetLogger2(LoggerName);

    private static readonly LogThrottler InfoLogger = new LogThrottler(code: InfoLoggerCode, millisecondsInterval: 60000, needFireOnActivate: false);
    /// <summary>
    /// A duplicate key here would throw during type initialization and make every member of this
    /// class unusable.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<int, string> ErrorMessages = new System.Collections.Generic.Dictionary<int, string> {
        { WrongCredentialsHResult, WrongCredentialsMessage }, { ServerUnavailableHResult, ServerUnavailableMessage }
    };
}
