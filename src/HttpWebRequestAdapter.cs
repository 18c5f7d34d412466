/*
 * Adapts the framework HttpWebRequest to the IWebRequest interface. The constructor builds the
 * request from the connection address plus a query, each property passes straight through to the
 * wrapped request, and GetResponse wraps the reply in HttpWebResponseAdapter.
 */
using System;
using System.IO;
using System.Net;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public class HttpWebRequestAdapter : IWebRequest
{
    private readonly HttpWebRequest _request;

    public HttpWebRequestAdapter(ConnectionParameters conParams, string query)
    {
        Uri address = new Uri(conParams.Address + query);
        // The as cast yields null for a non-HTTP scheme, and every member below then fails on the
        // null reference.
        _request = WebRequest.Create(address) as HttpWebRequest;
    }

    public string Method 
    {
        get { return _request.Method; }
        set { _request.Method = value; }
    }

    public string ContentType 
    {
        get { return _request.ContentType; }
        set { _request.ContentType = value; }
    }

    public long ContentLength 
    {
        get { return _request.ContentLength; }
        set { _request.ContentLength = value; }
    }
    
    public IWebResponse GetResponse() 
    {
        // HttpWebRequest.GetResponse throws WebException for error status codes, so only normally
        // returned responses reach the adapter.
        return new HttpWebResponseAdapter((HttpWebResponse)_request.GetResponse());
    }
    
    public Stream GetRequestStream() 
    {
        return _request.GetRequestStream();
    }
    
    public void Abort() 
    {
        _request.Abort();
    }

    public void Close()
    {
        
    }

    public bool KeepAlive
    {
        get { return _request.KeepAlive; }
        set { _request.KeepAlive = value; }
    }

    public bool AllowAutoRedirect
    {
        get { return _request.AllowAutoRedirect; }
        set { _request.AllowAutoRedirect = value; }
    }

    public string Accept
    {
        get { return _request.Accept; }
        set { _request.Accept = value; }
    }

    public string UserAgent
    {
        get { return _request.UserAgent; }
        set { _request.UserAgent = value; }
    }

    public bool PreAuthenticate
    {
        get { return _request.PreAuthenticate; }
        set { _request.PreAuthenticate = value; }
    }

    public ICredentials Credentials
    {
        get { return _request.Credentials; }
        set { _request.Credentials = value; }
    }
}
