/*
 * Turns a server exception into a plain-text HTTP reply made of a caption for its type and its
 * message. Request errors are sent as 400 and every other exception as 403. Recover does nothing
 * here.
 */
using System.Net;

internal class HttpErrorResultHandler : IErrorHandler
{
    private readonly HttpListenerContext _context;

    public HttpErrorResultHandler(HttpListenerContext context)
    {
        _context = context;
    }

    public void HandleError(System.Exception error)
    {
        var errorTypeName = GetExceptionCaption(error);
        var reasonPhrase = string.Format("{0}\r\n{1}", errorTypeName, error.Message);
        // Only ServerRequestErrorException maps to BadRequest; all other exceptions, including
        // unlisted types, yield Forbidden.
        var statusCode = error is Gardalor.ClientServer.ServerRequestErrorException
            ? HttpStatusCode.BadRequest
            : HttpStatusCode.Forbidden;
        HttpResponseWriter.WriteText(_context.Response, statusCode, reasonPhrase);
    }

    private static string GetExceptionCaption(System.Exception error)
    {
        if(error is Gardalor.ClientServer.ServerLicenseException)
            return "Server licence error";
        if(error is Gardalor.ClientServer.ServerNotConfiguredException)
            return "Server is not configured";
        if(error is Gardalor.ClientServer.ServerNotAuthentificatedException)
            return "Incorrect login and/or password";
        if(error is Gardalor.ClientServer.ServerIncorrectConfigException)
            return "Incorrect config on server";
        if(error is Gardalor.ClientServer.ServerUserBlockedException)
            return "User blocked";
        if(error is Gardalor.ClientServer.ServerRequestErrorException)
            return "The server cannot or will not process the request due to an apparent client error";

        // Unlisted exception types get an empty caption, so the reply text begins with CRLF
        // followed by the message.
        return string.Empty;
    }

    public void Recover()
    {
    }
}
