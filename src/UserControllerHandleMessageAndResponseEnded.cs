/*
 * Two IErrorHandler implementations for a client session. ServerResponseHandler writes an error or
 * OK payload as frames to the response stream. HttpErrorCallback turns an exception into an HTTP
 * error reply with extra headers.
 */
using System;
using Gardalor.ClientServer;

internal class ServerResponseHandler : IErrorHandler
{
    private readonly FramePayloadWriter _writer;

    public ServerResponseHandler(ClientSession session, FrameSplitter splitter, PayloadCodec codec)
    {
        _writer = new FramePayloadWriter(session.Response.OutputStream, splitter, codec);
    }

    public void HandleError(Exception ex)
    {
        _writer.WritePayload(new ServerResponseError(ex));
    }

    public void Recover()
    {
        _writer.WritePayload(new ServerResponseOk());
    }
}

internal class HttpErrorCallback
    : IErrorHandler
{
    private readonly ClientSession _context;

    public HttpErrorCallback(ClientSession context)
    {
        _context = context;
    }

    public void HandleError(Exception ex)
    {
        // The status code and message come from the exception and are computed before any headers
        // are added.
        HttpErrorResult connectionCheck = HttpErrorResult.FromException(ex);

        // The CORS headers let browser clients read the error response.
        AddCorsHeaders();

        // For denied HTTP connections, the reply names the reason and the SSL port the client can
        // use instead.
        var httpListenerException = ex as ServerHttpConnectionsDeniedException;
        if (httpListenerException != null)
        {
            _context.Response.AddHeader("Reason", "HttpDenied");
            _context.Response.AddHeader("SslPort", httpListenerException.SslPort.ToString());
        }

        // A Basic challenge asks the client for credentials when no authentication info was found.
        if (ex is ServerAuthenticationInfoNotFoundException)
        {
            _context.Response.AddHeader("WWW-Authenticate",
                "Basic realm=\"Macroscop\"");
        }

        // All headers are added before this call so they are part of the error response it sends
        // before closing the connection.
        HttpResponseWriter.SendErrorAndCloseConnection(_context.Response,
            connectionCheck.StatusCode, connectionCheck.ErrorMessage);
    }

    public void Recover()
    {
        // NOP:
    }

    private void AddCorsHeaders()
    {
        _context.Response.AddHeader("Access-Control-Allow-Origin", "*");
        _context.Response.AddHeader("Access-Control-Allow-Methods", "GET, POST");
        _context.Response.AddHeader("Access-Control-Allow-Headers", "Origin, Content-Type, Authorization");
    }
}
