using System.Net;

internal class HttpResponseAdapter : IResponseInfo
{
    private readonly HttpListenerResponse _response;

    public HttpResponseAdapter(HttpListenerResponse response)
    {
        _response = response;
    }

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

    public void Close()
    {
        _response.Close();
    }

    public void Reconnect()
    {
        _response.Abort();
    }

    public void RemoveCredentials(string url)
    {
        _response.Redirect(url);
    }
}
