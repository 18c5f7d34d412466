/*
 * Presents a relayed peer request through IEndpointInfo in the form of an HTTP request. Body reads
 * come from the stream passed in. Every other value is read from the PeerRequestData on each
 * access, with nothing cached. Properties forward to the matching Get methods, so both ways of
 * reading return the same objects. The protocol version is fixed, the request always reports
 * itself supported, and it is never a web socket.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using Gardalor.CloudIntegration.PeerToPeer;
using Gardalor.Util;

public partial class PeerHttpRequest : IEndpointInfo
{
    private readonly PeerRequestData _requestData;
    private readonly Stream _contentStream;
    /// <summary>
    /// Not taken from the request data; GetProtocolVersion reports 2.0 for every request.
    /// </summary>
    private readonly Version _protocolVersion = new Version(2, 0);

    public PeerHttpRequest(Stream contentStream, PeerRequestData peerRequestData)
    {
        _requestData = peerRequestData;
        _contentStream = contentStream;
    }

    public NameValueCollection Headers { get { return GetHeaders(); } }
    public NameValueCollection QueryString { get { return GetQueryString(); } }
    public CookieCollection Cookies { get { return GetCookies(); } }
    public string UserAgent { get { return GetUserAgent(); } }
    public string HttpMethod { get { return GetMethod(); } }
    public Stream InputStream { get { return GetInputStream(); } }
    public Uri Url { get { return GetUrl(); } }
    public IPEndPoint RemoteEndPoint { get { return GetRemoteEndPoint(); } }
    // A peer request is relayed as a plain request, never as a web socket.
    public bool IsWebSocketRequest { get { return false; } }
    public string ContentType { get { return GetContentType(); } }
    /// <summary>
    /// PathAndQuery keeps the query string, so a Url ending in /a/b?x=1 yields /a/b?x=1 rather than
    /// /a/b; a null Url throws here.
    /// </summary>
    public string Path { get { return GetUrl().PathAndQuery; } }

    public Stream GetInputStream()
    {
        return _contentStream;
    }

    public IPEndPoint GetRemoteEndPoint()
    {
        return _requestData.RemoteEndPoint;
    }

    public string GetRawUrl()
    {
        return _requestData.RawUrl;
    }

    public NameValueCollection GetHeaders()
    {
        return _requestData.Headers;
    }

    public bool GetIsSupported()
    {
        return true;
    }

    public NameValueCollection GetQueryString()
    {
        return _requestData.QueryString;
    }

    public CookieCollection GetCookies()
    {
        return _requestData.Cookies;
    }

    public string GetUserAgent()
    {
        return _requestData.UserAgent;
    }

    public string GetMethod()
    {
        return _requestData.Method;
    }

    public System.Text.Encoding GetContentEncoding()
    {
        return _requestData.ContentEncoding;
    }

    /// <summary>
    /// Read from the request data and not measured from the stream, so it can differ from what
    /// InputStream actually yields.
    /// </summary>
    public long GetContentLength()
    {
        return _requestData.ContentLength64;
    }

    public string GetContentType()
    {
        return _requestData.ContentType;
    }

    public Version GetProtocolVersion()
    {
        return _protocolVersion;
    }

    public IPEndPoint GetLocalEndPoint()
    {
        return _requestData.LocalEndPoint;
    }

    public Uri GetUrl()
    {
        return _requestData.Url;
    }

    /// <summary>
    /// Calls ToString on the endpoint, so a null LocalEndPoint throws here, whereas
    /// GetLocalEndPoint would return null.
    /// </summary>
    public string GetLocalEndPointText()
    {
        return _requestData.LocalEndPoint.ToString();
    }

    public IPEndPoint GetEndPoint()
    {
        return _4UtNPHjijbd6u1z8bcQitJ10HYH;
    }

    /// <summary>
    /// Takes the host from _t9SdmneLCyzhrZPWFhFbpm6N1hC through UrlHelper.GetHostFromUrl rather
    /// than from the request data.
    /// </summary>
    public string GetDisplayName()
    {
        return UrlHelper.GetHostFromUrl(_t9SdmneLCyzhrZPWFhFbpm6N1hC);
    }
}
