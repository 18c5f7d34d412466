/*
 * Adapts a PeerListenerContext for writing a response. The constructor attaches a new
 * PeerResponseData to the context. Every Set method after that writes status, content type,
 * length, encoding and chunking or keep-alive flags onto that same object, and GetHeaders returns
 * its header collection. GetStream hands back the context itself as the body stream.
 */
using System.Collections.Specialized;
using System.IO;
using System.Text;
using Gardalor.CloudIntegration.PeerToPeer;

public partial class PeerHttpResponse : _cMkZ2dOfYQrBBfYKg4tfly5MM2P
{
    public PeerHttpResponse(PeerListenerContext peerResponse)
    {
        context = peerResponse;
        // Any response data already on the context is replaced, so a second PeerHttpResponse over
        // the same context discards the first one's settings.
        PeerResponseData peerResponseData = new PeerResponseData();
        peerResponse.Response = peerResponseData;
    }

    public Stream GetStream()
    {
        return context;
    }

    public void SetSendChunked(bool value)
    {
        context.Response.SendChunked = value;
    }

    public void SetKeepAlive(bool value)
    {
        context.Response.KeepAlive = value;
    }

    public void SetContentType(string value)
    {
        context.Response.ContentType = value;
    }

    public NameValueCollection GetHeaders()
    {
        return context.Response.Headers;
    }

    public void SetStatusCode(int value)
    {
        context.Response.StatusCode = value;
    }

    public void SetContentEncoding(Encoding value)
    {
        context.Response.ContentEncoding = value;
    }

    public void SetContentLength(long value)
    {
        context.Response.ContentLength64 = value;
    }

    public void SaveCredentials(string name, string value)
    {
        _vfTF9XFMSQeFiRSGfFgRJP6OA8F.Add(name, value);
    }

    public void Close()
    {
        _YRvkWI4mlYl3RrsMFXbs4rqDx2F.Close();
    }

    public void Reconnect()
    {
        _YRvkWI4mlYl3RrsMFXbs4rqDx2F.Close();
    }

    public void RemoveCredentials(string url)
    {
        context.SendRedirectRequest(url);
    }
}
