/*
 * Adapts HttpWebRequest to IWebRequest: the constructor builds the request from the connection
 * address plus a query, and each property forwards to the wrapped request. Callers set method,
 * headers and credentials, may write a body through GetRequestStream, then call GetResponse, which
 * wraps the result in HttpWebResponseAdapter.
 */
using System;
using System.IO;
using System.Net;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public class HttpWebRequestWrapper : IWebRequest
{
    private readonly HttpWebRequest _httpWebRequest;

    public HttpWebRequestWrapper(ConnectionParameters conParams, string query)
    {
        var uri = new Uri(conParams.Address + query);
        _httpWebRequest = System.Net.WebRequest.Create(uri) as HttpWebRequest;
    }

    public string Method
    {
        get { return _httpWebRequest.Method; }
        set { _httpWebRequest.Method = value; }
    }

    public string ContentType
    {
        get { return _httpWebRequest.ContentType; }
        set { _httpWebRequest.ContentType = value; }
    }

    public long ContentLength
    {
        get { return _httpWebRequest.ContentLength; }
        set { _httpWebRequest.ContentLength = value; }
    }

    public IWebResponse GetResponse()
    {
        return new HttpWebResponseAdapter((System.Net.HttpWebResponse)_httpWebRequest.GetResponse());
    }

    public Stream GetRequestStream()
    {
        return _httpWebRequest.GetRequestStream();
    }

    public void Abort()
    {
        _httpWebRequest.Abort();
    }

    /// <summary>
    /// Does nothing; the wrapped request is neither closed nor aborted here, Abort does that.
    /// </summary>
    public void Close()
    {}

    public bool KeepAlive
    {
        get { return _httpWebRequest.KeepAlive; }
        set { _httpWebRequest.KeepAlive = value; }
    }

    public bool AllowAutoRedirect
    {
        get { return _httpWebRequest.AllowAutoRedirect; }
        set { _httpWebRequest.AllowAutoRedirect = value; }
    }

    public string Accept
    {
        get { return _httpWebRequest.Accept; }
        set { _httpWebRequest.Accept = value; }
    }

    public string UserAgent
    {
        get { return _httpWebRequest.UserAgent; }
        set { _httpWebRequest.UserAgent = value; }
    }

    public bool PreAuthenticate
    {
        get { return _httpWebRequest.PreAuthenticate; }
        set { _httpWebRequest.PreAuthenticate = value; }
    }

    public ICredentials Credentials
    {
        get { return _httpWebRequest.Credentials; }
        set { _httpWebRequest.Credentials = value; }
    }
}
