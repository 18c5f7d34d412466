/// <summary>
/// Maps an exception to an HTTP status code and a message for an error response. FromException
/// tests the exception against a fixed list of server exception types in order, and the first match
/// wins. An exception of any other type yields 500 with an empty prefix. The message is the prefix,
/// a CRLF line break, then the exception's own Message.
/// </summary>
sealed class HttpErrorResult
{
    private readonly System.Net.HttpStatusCode _statusCode;

    private readonly string _errorMessage;

    private HttpErrorResult(System.Net.HttpStatusCode statusCode, string message, System.Exception exception)
    {
        _statusCode = statusCode;
        // A null exception throws NullReferenceException here. For example, an unlisted exception
        // whose Message is "x" gives "\r\nx".
        _errorMessage = message + "\r\n" + exception.Message;
    }

    public System.Net.HttpStatusCode StatusCode
    {
        get { return _statusCode; }
    }

    public string ErrorMessage
    {
        get { return _errorMessage; }
    }

    /// <summary>
    /// Each is check also matches subclasses of the listed type, so the order decides the result
    /// when one listed type derives from another.
    /// </summary>
    public static HttpErrorResult FromException(System.Exception exception)
    {
        if (exception is Gardalor.ClientServer.ServerLicenseException)
            return new HttpErrorResult(System.Net.HttpStatusCode.InternalServerError, "Server licence error", exception);
        if (exception is Gardalor.ClientServer.ServerNotConfiguredException)
            return new HttpErrorResult(System.Net.HttpStatusCode.InternalServerError, "Server is not configured", exception);
        // Authentication failures map to 401, blocked users, HTTP denial, limits and AD failures
        // to 403, request errors to 400, and licence or configuration problems to 500.
        if (exception is Gardalor.ClientServer.ServerNotAuthentificatedException)
            return new HttpErrorResult(System.Net.HttpStatusCode.Unauthorized, "Incorrect login and/or password", exception);
        if (exception is Gardalor.ClientServer.ServerAuthenticationInfoNotFoundException)
            return new HttpErrorResult(System.Net.HttpStatusCode.Unauthorized, "Login and password were not found", exception);
        if (exception is Gardalor.ClientServer.ServerIncorrectConfigException)
            return new HttpErrorResult(System.Net.HttpStatusCode.InternalServerError, "Incorrect config on server", exception);
        if (exception is Gardalor.ClientServer.ServerUserBlockedException)
            return new HttpErrorResult(System.Net.HttpStatusCode.Forbidden, "User blocked", exception);
        if (exception is Gardalor.ClientServer.ServerHttpConnectionsDeniedException)
            return new HttpErrorResult(System.Net.HttpStatusCode.Forbidden, "The server block HTTP connections", exception);
        if (exception is Gardalor.ClientServer.ServerConnectionsLimitReachedException)
            return new HttpErrorResult(System.Net.HttpStatusCode.Forbidden, "Limit reached", exception);
        if (exception is Gardalor.ClientServer.AdAuthenticationFailedException)
            return new HttpErrorResult(System.Net.HttpStatusCode.Forbidden, "Ad auth failed", exception);
        if (exception is Gardalor.ClientServer.ServerRequestErrorException)
            return new HttpErrorResult(System.Net.HttpStatusCode.BadRequest,
                "The server cannot or will not process the request due to an apparent client error", exception);

        // This is the fallback for every other exception type; its message starts with the bare
        // line break.
        return new HttpErrorResult(System.Net.HttpStatusCode.InternalServerError, string.Empty, exception);
    }
}
