/*
 * Reports a failed operation back to an HTTP listener client. OnError builds a message with a
 * short prefix for known server exceptions and sends it through the context, while completion
 * sends nothing.
 */
using System;
using System.Net;
using Gardalor.ClientServer;
using Gardalor.GUI.Utility;

internal class ErrorResponder : ICompletionObserver
{
    private readonly HttpListenerContext _context;
    private readonly string _serverImageLoadName;

    public ErrorResponder(HttpListenerContext context, string serverImageLoadName)
    {
        _context = context;
        _serverImageLoadName = serverImageLoadName;
    }

    public void OnError(Exception ex)
    {
        string preffix = GetPreffix(ex);
        string msg = $"{preffix}\r\n{ex.Message}";
        _context.SendMessage(msg, _serverImageLoadName);
    }

    /// <summary>
    /// Types are tested in order, and an unknown type gives an empty prefix, so the message starts
    /// with a blank line; a ServerUserBlockedException with message "x" yields "User blocked\r\nx".
    /// </summary>
    private static string GetPreffix(Exception ex)
    {
        if (ex is ServerLicenseException)
        {
            return "Server licence error";
        }
        if (ex is ServerNotConfiguredException)
        {
            return "Server is not configured";
        }
        if (ex is ServerNotAuthentificatedException)
        {
            return "Incorrect login and/or password";
        }
        if (ex is ServerIncorrectConfigException)
        {
            return "Incorrect config on server";
        }
        if (ex is ServerUserBlockedException)
        {
            return "User blocked";
        }
        return String.Empty;
    }

    public void OnComplete()
    {
    }
}
