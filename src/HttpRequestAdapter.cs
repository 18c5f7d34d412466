/*
 * Wraps an HttpListenerRequest behind IEndpointInfo and forwards each property and getter straight
 * to the live request instead of caching values. Beyond plain forwarding, it works out the client
 * endpoint from X-Forwarded-For and a display host from X-Forwarded-Host, falling back to the
 * connection's own data when those headers are absent. Equality is defined by the wrapped request.
 */
using System.Linq;
using System.Net;
using Gardalor.Util;

internal class HttpRequestAdapter : IEndpointInfo
{
    private readonly HttpListenerRequest _request;

    public HttpRequestAdapter(HttpListenerRequest request)
    {
        _request = request;
    }

    public System.Collections.Specialized.NameValueCollection Headers { get { return GetHeaders(); } }
    public System.Collections.Specialized.NameValueCollection QueryString { get { return GetQueryString(); } }
    public CookieCollection Cookies { get { return GetCookies(); } }
    public string UserAgent { get { return GetUserAgent(); } }
    public string HttpMethod { get { return GetHttpMethod(); } }
    public System.IO.Stream InputStream { get { return GetInputStream(); } }
    public System.Uri Url { get { return GetUrl(); } }
    public IPEndPoint RemoteEndPoint { get { return GetRemoteEndPoint(); } }
    public bool IsWebSocketRequest { get { return _request.IsWebSocketRequest; } }
    public string ContentType { get { return GetContentType(); } }
    /// <summary>
    /// Path includes the query string because it uses PathAndQuery, while AbsolutePath below leaves
    /// it out: for /a/b?x=1, Path is /a/b?x=1 and AbsolutePath is /a/b.
    /// </summary>
    public string Path { get { return GetUrl().PathAndQuery; } }

    public System.IO.Stream GetInputStream()
    {
        return _request.InputStream;
    }

    public System.Net.IPEndPoint GetRemoteEndPoint()
    {
        return _request.RemoteEndPoint;
    }

    public string GetRawUrl()
    {
        return _request.RawUrl;
    }

    public System.Collections.Specialized.NameValueCollection GetHeaders()
    {
        return _request.Headers;
    }

    public bool IsSecure()
    {
        return _request.IsSecureConnection;
    }

    public System.Collections.Specialized.NameValueCollection GetQueryString()
    {
        return _request.QueryString;
    }

    public System.Net.CookieCollection GetCookies()
    {
        return _request.Cookies;
    }

    public string GetUserAgent()
    {
        return _request.UserAgent;
    }

    public string AbsolutePath
    {
        get
        {
            return _request.Url.AbsolutePath;
        }
    }

    public string GetHttpMethod()
    {
        return _request.HttpMethod;
    }

    public System.Text.Encoding GetContentEncoding()
    {
        return _request.ContentEncoding;
    }

    public long GetContentLength()
    {
        return _request.ContentLength64;
    }

    public string GetContentType()
    {
        return _request.ContentType;
    }

    public System.Version GetProtocolVersion()
    {
        return _request.ProtocolVersion;
    }

    public System.Net.IPEndPoint GetLocalEndPoint()
    {
        return _request.LocalEndPoint;
    }

    public System.Uri GetUrl()
    {
        return _request.Url;
    }

    public string GetUserHostName()
    {
        return _request.UserHostName;
    }

    /// <summary>
    /// Uses the first X-Forwarded-For entry when the header is present and otherwise the socket's
    /// remote endpoint. It also falls back to RemoteEndPoint when the extracted host does not parse
    /// as an IP address.
    /// </summary>
    public System.Net.IPEndPoint GetEndPoint()
    {
        const string headerName = "X-Forwarded-For";
        var xForwardedFor = _request.Headers[headerName];
        if (string.IsNullOrEmpty(xForwardedFor))
        {
            return _request.RemoteEndPoint;
        }

        // Spaces are removed so that a value such as "A, B" splits into "A" and "B" with no
        // leading blank reaching the host extraction.
        xForwardedFor = xForwardedFor.Replace(" ", "");

        // если ip проксируется через несколько посредников, выбираем первый ip в заголовке
        xForwardedFor = xForwardedFor.Split(',').FirstOrDefault();

        var ip = UrlHelper.GetHostFromUrl(xForwardedFor);
        // The port is read from the same entry, with 8080 supplied as the default argument.
        var port = UrlHelper.GetPortFromUrl(xForwardedFor, 8080);
        System.Net.IPAddress address;
        if (!System.Net.IPAddress.TryParse(ip, out address))
        {
            return _request.RemoteEndPoint;
        }
        return new System.Net.IPEndPoint(address, port);
    }

    /// <summary>
    /// Prefers the X-Forwarded-Host header over the Host value the client sent (UserHostName), then
    /// reduces the chosen value to its host part via UrlHelper.
    /// </summary>
    public string GetDisplayName()
    {
        const string headerName = "X-Forwarded-Host";
        var xForwardedLocation = _request.Headers[headerName];
        var s = !string.IsNullOrEmpty(xForwardedLocation) ? xForwardedLocation : GetUserHostName();
        return UrlHelper.GetHostFromUrl(s);
    }

    /// <summary>
    /// Two adapters are equal when their wrapped HttpListenerRequests are equal by the request's
    /// own Equals. GetHashCode hashes the same request, so hashing agrees with equality.
    /// </summary>
    public override bool Equals(object obj)
    {
        var other = obj as HttpRequestAdapter;
        if (other == null)
        {
            return false;
        }

        return _request.Equals(other._request);
    }

    public override int GetHashCode()
    {
        return _request.GetHashCode();
    }
}
