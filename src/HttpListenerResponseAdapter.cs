/*
 * Wraps an HttpListenerResponse behind IHostController, forwarding setters and stream access
 * directly to the response. Several interface methods map onto response actions that have
 * different names.
 */
using Gardalor;
using Gardalor.Config;
using Gardalor.Network;
using CommonTools;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;

internal class HttpListenerResponseAdapter : IHostController
{
    private readonly HttpListenerResponse _response;

    public HttpListenerResponseAdapter(HttpListenerResponse response)
    {
        this._response = response;
    }

    public Stream GetOutputStream()
    {
        return this._response.OutputStream;
    }

    public void SetSendChunked(bool sendChunked)
    {
        this._response.SendChunked = sendChunked;
    }

    public void SetKeepAlive(bool keepAlive)
    {
        this._response.KeepAlive = keepAlive;
    }

    public void SetContentType(string contentType)
    {
        this._response.ContentType = contentType;
    }

    public NameValueCollection GetHeaders()
    {
        return this._response.Headers;
    }

    public void SetStatusCode(int statusCode)
    {
        this._response.StatusCode = statusCode;
    }

    public void SetContentEncoding(Encoding encoding)
    {
        this._response.ContentEncoding = encoding;
    }

    public void SetContentLength(long contentLength)
    {
        this._response.ContentLength64 = contentLength;
    }

    public void Configure(string name, string value)
    {
        // Adds the name and value as a response header.
        this._response.AddHeader(name, value);
    }

    public void Start()
    {
        // Close sends the response and releases the connection, so nothing can be written
        // afterwards.
        this._response.Close();
    }

    public void Stop()
    {
        // Abort drops the connection without finishing the response.
        this._response.Abort();
    }

    public void Connect(string url)
    {
        // Redirect sets the Location header and a redirect status on the response.
        this._response.Redirect(url);
    }
}
