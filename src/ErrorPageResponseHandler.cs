/*
 * Reports a failed web request as a page: the exception is mapped to a short message, joined with
 * its own Message by a CRLF, and handed to WebRequestProcessor, whose HandleRequest produces the
 * response. OnCompleted does nothing, so only failures produce output here.
 */
using System;
using System.Net;

using Gardalor.ClientServer;

internal class ErrorPageResponseHandler : IErrorObserver
{
    private readonly HttpListenerContext _context;
    private readonly string _loggingUserName;

    public ErrorPageResponseHandler(HttpListenerContext context, string loggingUserName)
    {
        _context = context;
        _loggingUserName = loggingUserName;
    }

    public void OnError(Exception exception)
    {
        var errMsg = GetErrorMsg(exception);
        var resultHtml = string.Format("{0}\r\n{1}", errMsg, exception.Message);

        var simpleCommandResult = new WebRequestProcessor(_context, resultHtml);
        if (!string.IsNullOrEmpty(_loggingUserName))
        {
            // PageTemplate is overwritten only when a login name was supplied; otherwise it is
            // left untouched.
            simpleCommandResult.PageTemplate = _loggingUserName;
        }

        simpleCommandResult.HandleRequest();
    }

    private static string GetErrorMsg(Exception exception)
    {
        if (exception is ServerLicenseException)
        {
            return "Server licence error";
        }
        if (exception is ServerNotConfiguredException)
        {
            return "Server is not configured";
        }
        if (exception is ServerNotAuthentificatedException)
        {
            return "Incorrect login and/or password";
        }
        if (exception is ServerIncorrectConfigException)
        {
            return "Incorrect config on server";
        }

        // Any other exception type gives an empty prefix, so the text starts with the line break
        // and then the exception's message.
        return string.Empty;
    }

    public void OnCompleted()
    {
    }
}
