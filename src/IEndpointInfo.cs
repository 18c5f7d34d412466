using System.Net;

/// <summary>
/// Network endpoint with a display name.
/// </summary>
public interface IEndpointInfo
{
    IPEndPoint GetEndPoint();
    string GetDisplayName();

    // The request as the workers and processors read it (HttpRequestAdapter and PeerHttpRequest
    // give them from their Get methods).
    System.Collections.Specialized.NameValueCollection Headers { get; }
    System.Collections.Specialized.NameValueCollection QueryString { get; }
    CookieCollection Cookies { get; }
    string UserAgent { get; }
    string HttpMethod { get; }
    System.IO.Stream InputStream { get; }
    System.Uri Url { get; }
    IPEndPoint RemoteEndPoint { get; }
    bool IsWebSocketRequest { get; }
    string ContentType { get; }
    /// <summary>
    /// The path with its query, as HttpProxySender forwards it to another server.
    /// </summary>
    string Path { get; }
}
