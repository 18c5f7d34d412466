/*
 * Wraps an HttpListenerResponse behind IResponseInfo. Its properties are write-only setters, or
 * getters, that delegate to Set/Get methods, and those methods write straight to the response.
 * Several methods map onto listener calls under other names: SaveCredentials and AddHeader both
 * add a header, Reconnect aborts the response, and RemoveCredentials issues a redirect.
 */
using System.Net;

internal class HttpResponseAdapter : IResponseInfo
{
    private readonly HttpListenerResponse _response;

    public HttpResponseAdapter(HttpListenerResponse response)
    {
        _response = response;
    }

    public System.IO.Stream OutputStream { get { return GetOutputStream(); } }
    public bool SendChunked { set { SetSendChunked(value); } }
    public bool KeepAlive { set { SetKeepAlive(value); } }
    public string ContentType { set { SetContentType(value); } }
    public int StatusCode { set { SetStatusCode(value); } }
    public System.Text.Encoding ContentEncoding { set { SetContentEncoding(value); } }
    public long ContentLength64 { set { SetContentLength(value); } }
    public System.Collections.Specialized.NameValueCollection Headers { get { return GetHeaders(); } }

    public System.IO.Stream GetOutputStream()
    {
        return _response.OutputStream;
    }

    public void SetSendChunked(bool value)
    {
        _response.SendChunked = value;
    }

    public void SetKeepAlive(bool value)
    {
        _response.KeepAlive = value;
    }

    public void SetContentType(string value)
    {
        _response.ContentType = value;
    }

    public System.Collections.Specialized.NameValueCollection GetHeaders()
    {
        return _response.Headers;
    }

    public void SetStatusCode(int value)
    {
        _response.StatusCode = value;
    }

    public void SetContentEncoding(System.Text.Encoding value)
    {
        _response.ContentEncoding = value;
    }

    public void SetContentLength(long value)
    {
        _response.ContentLength64 = value;
    }

    public void SaveCredentials(string name, string value)
    {
        _response.AddHeader(name, value);
    }

    public void AddHeader(string name, string value)
    {
        SaveCredentials(name, value);
    }

    public void Close()
    {
        _response.Close();
    }

    /// <summary>
    /// Abort drops the connection at once without sending the rest of the response, unlike Close,
    /// which completes it.
    /// </summary>
    public void Reconnect()
    {
        _response.Abort();
    }

    /// <summary>
    /// HttpListenerResponse.Redirect sets the Location header to url along with a redirect status.
    /// The response still has to be closed for it to be sent.
    /// </summary>
    public void RemoveCredentials(string url)
    {
        _response.Redirect(url);
    }
}
