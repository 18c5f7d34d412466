/*
 * Wraps one HttpListener request as a user context, exposing its request and response, the client
 * address, and parameters parsed once at construction.
 */
using System.Collections.Generic;
using System.Net;

using Gardalor;
using Gardalor.Config;
using Gardalor.ClientServer;



internal class HttpRequestContext : IUserContext
{
    public HttpListenerContext HttpContext { get; }
    public HttpListenerRequest HttpRequest { get; }
    public HttpListenerResponse HttpResponse { get; }
    public Dictionary<string, string> PostParameters { get; }

    /// <summary>
    /// Null when the request has no remote endpoint.
    /// </summary>
    public string RemoteAddress => HttpRequest.RemoteEndPoint?.Address.ToString();

    public User User { get; set; }

    public HttpRequestContext(HttpListenerContext context)
    {
        HttpContext = context;
        HttpRequest = context.Request;
        HttpResponse = context.Response;
        // Parsed from RawUrl, which carries both path and query string.
        PostParameters = QueryStringParser.ParseQuery(context.Request.RawUrl);
    }
}
