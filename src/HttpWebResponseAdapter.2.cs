/*
 * Wraps an HttpWebResponse as IWebResponse, exposing its status code and body.
 */
using System.IO;
using System.Net;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public class HttpWebResponseAdapter : IWebResponse
{
    private readonly HttpWebResponse _response;

    public HttpWebResponseAdapter(HttpWebResponse httpWebResponse)
    {
        _response = httpWebResponse;
    }

    public Stream GetResponseStream()
    {
        return _response.GetResponseStream();
    }

    public HttpStatusCode StatusCode
    {
        get
        {
            return _response.StatusCode;
        }
    }

    public string GetBody()
    {
        // Disposing the reader closes the response stream, so read the body either here or through
        // GetResponseStream, not both.
        using (StreamReader reader = new StreamReader(_response.GetResponseStream()))
        {
            return reader.ReadToEnd();
        }
    }
}
