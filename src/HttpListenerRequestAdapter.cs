/*
 * Wraps an HttpListenerRequest behind IEndpointProvider, passing most calls straight through to
 * the matching request property. Two methods read proxy headers first: one takes an address from
 * X-Forwarded-For and one takes the host from X-Forwarded-Host. Each falls back to the direct
 * request values. Equality and hashing follow the wrapped request object.
 */
using Gardalor;
using Gardalor.Util;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

internal partial class HttpListenerRequestAdapter : IEndpointProvider
{
    private readonly HttpListenerRequest _request;

    public HttpListenerRequestAdapter(HttpListenerRequest request)
    {
        this._request = request;
    }

    public Stream GetInputStream()
    {
        return this._request.InputStream;
    }

    public IPEndPoint GetRemoteEndPoint()
    {
        return this._request.RemoteEndPoint;
    }

    public string GetRawUrl()
    {
        return this._request.RawUrl;
    }

    public NameValueCollection GetHeaders()
    {
        return this._request.Headers;
    }

    public bool IsSecureConnection()
    {
        return this._request.IsSecureConnection;
    }

    public NameValueCollection GetQueryString()
    {
        return this._request.QueryString;
    }

    public CookieCollection GetCookies()
    {
        return this._request.Cookies;
    }

    public string GetUserAgent()
    {
        return this._request.UserAgent;
    }

    public string UrlAbsolutePath
    {
        get { return this._request.Url.AbsolutePath; }
    }

    public string GetHttpMethod()
    {
        return this._request.HttpMethod;
    }

    public Encoding GetContentEncoding()
    {
        return this._request.ContentEncoding;
    }

    public long GetContentLength()
    {
        return this._request.ContentLength64;
    }

    public string GetContentType()
    {
        return this._request.ContentType;
    }

    public Version GetProtocolVersion()
    {
        return this._request.ProtocolVersion;
    }

    public IPEndPoint GetListenerEndPoint()
    {
        return this._request.LocalEndPoint;
    }

    public Uri GetUrl()
    {
        return this._request.Url;
    }

    public string GetUserHostName()
    {
        return this._request.UserHostName;
    }

    public IPEndPoint GetLocalEndpoint()
    {
        // Without an X-Forwarded-For header, the socket's remote endpoint is returned unchanged.
        string text = this._request.Headers["X-Forwarded-For"];
        if (string.IsNullOrEmpty(text))
        {
            return this._request.RemoteEndPoint;
        }
        text = text.Replace(" ", "");
        text = text.Split(new char[]
        {
            ','
        }).FirstOrDefault<string>();
        string hostFromUrl = UrlHelper.GetHostFromUrl(text);
        // 8080 is handed to UrlHelper as its default port value.
        int portFromUrl = UrlHelper.GetPortFromUrl(text, 8080);
        IPAddress address;
        // If the extracted host is not a literal IP address, for example a host name, the direct
        // remote endpoint is used instead.
        return IPAddress.TryParse(hostFromUrl, out address) ? new IPEndPoint(address, portFromUrl) : this._request.RemoteEndPoint;
    }

    public string GetHostName()
    {
        string text = this._request.Headers["X-Forwarded-Host"];
        // An empty or missing X-Forwarded-Host falls back to the host name the client sent. Either
        // value then goes through UrlHelper.GetHostFromUrl.
        return UrlHelper.GetHostFromUrl(!string.IsNullOrEmpty(text) ? text : this.GetUserHostName());
    }

    public override bool Equals(object obj)
    {
        HttpListenerRequestAdapter other = obj as HttpListenerRequestAdapter;
        return other != null && this._request.Equals(other._request);
    }

    public override int GetHashCode()
    {
        return this._request.GetHashCode();
    }
}
