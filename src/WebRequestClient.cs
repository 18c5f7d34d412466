/*
 * Gives an async, HttpClient-like interface on top of HttpWebRequest, with each call returning an
 * HttpResponseMessage. Each verb method builds a request through CreateHttpRequest, which copies
 * the shared headers, timeouts and user agent onto it. Verbs that carry a body then call
 * WriteContentAsync before GetResponseAsync. GetResponseAsync reads the whole response body into
 * memory. When a WebException carries an HTTP response, GetResponseAsync returns that status as a
 * normal message instead of throwing, so only failures with no response raise
 * HttpRequestSenderException.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Gardalor.Network.Http;


// ReSharper disable once CheckNamespace
public class WebRequestClient
{
    #region Fields

    /// <summary>
    /// Chunk size in bytes used when CopyToByteArrayAsync copies a response stream.
    /// </summary>
    private const int BufferSize = 8192;
    /// <summary>
    /// 100000 ms is 100 seconds; it is assigned to HttpWebRequest.Timeout on each new request.
    /// </summary>
    private const int DefaultTimeoutMs = 100000;
    /// <summary>
    /// 300000 ms is 5 minutes; it is assigned to HttpWebRequest.ReadWriteTimeout on each new
    /// request.
    /// </summary>
    private const int DefaultDataExchangeTimeoutMs = 300000;

    /// <summary>
    /// This single collection is assigned to every request in CreateHttpRequest, so a header added
    /// here applies to every later call made through this instance.
    /// </summary>
    private readonly WebHeaderCollection _headers;
    private int _timeout;
    private int _dataExchangeTimeout;
    private string _userAgent;
    public  Gardalor.IMcLogger LocalUrlLogger = LogHost.GetLogger2("LocalUrl_Error");

    #endregion

    #region .ctor

    /// <summary>
    /// Sets the timeouts through the properties so that a request created before any caller changes
    /// them still gets the defaults.
    /// </summary>
    public WebRequestClient()
    {
        _headers = new WebHeaderCollection();
        Timeout = DefaultTimeoutMs;
        DataExchangeTimeout = DefaultDataExchangeTimeoutMs;
    }

    #endregion

    #region Public members properties

    public WebHeaderCollection Headers
    {
        get { return _headers; }
    }

    public int Timeout
    {
        get { return _timeout; }
        set { _timeout = value; }
    }

    public int DataExchangeTimeout
    {
        get { return _dataExchangeTimeout; }
        set { _dataExchangeTimeout = value; }
    }

    public string UserAgent
    {
        get { return _userAgent; }
        set { _userAgent = value; }
    }

    #endregion

    #region GET methods

    public async Task<HttpResponseMessage> GetAsync(string url)
    {
        // Each overload without a token forwards CancellationToken.None, so only the response-body
        // copy can be cancelled, and only when a token is supplied.
        return await GetAsync(url, CancellationToken.None);
    }

    public async Task<HttpResponseMessage> GetAsync(string url, CancellationToken cancellationToken)
    {
        var request = CreateHttpRequest(url, HttpMethod.Get);

        return await GetResponseAsync(request, cancellationToken);
    }

    #endregion

    #region POST methods

    public async Task<HttpResponseMessage> PostAsync(string url, HttpContent content)
    {
        return await PostAsync(url, content, CancellationToken.None);
    }

    public async Task<HttpResponseMessage> PostAsync(string url, HttpContent content, CancellationToken cancellationToken)
    {
        var request = CreateHttpRequest(url, HttpMethod.Post);

        // The body must be fully written to the request stream before GetResponseAsync is called,
        // because HttpWebRequest sends it as part of the request.
        await WriteContentAsync(request, content);

        return await GetResponseAsync(request, cancellationToken);
    }

    #endregion

    #region PUT methods

    public async Task<HttpResponseMessage> PutAsync(string url, HttpContent content)
    {
        return await PutAsync(url, content, CancellationToken.None);
    }

    public async Task<HttpResponseMessage> PutAsync(string url, HttpContent content, CancellationToken cancellationToken)
    {
        var request = CreateHttpRequest(url, HttpMethod.Put);

        await WriteContentAsync(request, content);

        return await GetResponseAsync(request, cancellationToken);
    }

    #endregion

    #region PATCH method

    public async Task<HttpResponseMessage> PatchAsync(string url, HttpContent content)
    {
        return await PatchAsync(url, content, CancellationToken.None);
    }

    public async Task<HttpResponseMessage> PatchAsync(string url, HttpContent content, CancellationToken cancellationToken)
    {
        // Uses the string overload of CreateHttpRequest, which sets the method name exactly as
        // given.
        var request = CreateHttpRequest(url, "PATCH");

        await WriteContentAsync(request, content);

        return await GetResponseAsync(request, cancellationToken);
    }

    #endregion

    #region DELETE methods

    public async Task<HttpResponseMessage> DeleteAsync(string url)
    {
        return await DeleteAsync(url, CancellationToken.None);
    }

    public async Task<HttpResponseMessage> DeleteAsync(string url, CancellationToken cancellationToken)
    {
        var request = CreateHttpRequest(url, HttpMethod.Delete);

        return await GetResponseAsync(request, cancellationToken);
    }

    public async Task<HttpResponseMessage> DeleteAsync(string url, HttpContent content, CancellationToken cancellationToken)
    {
        var request = CreateHttpRequest(url, HttpMethod.Delete);

        await WriteContentAsync(request, content);

        return await GetResponseAsync(request, cancellationToken);
    }

    #endregion

    #region Public helper methods

    public async Task<Stream> GetStreamAsync(string url)
    {
        // Unlike the verb methods, an error status is not turned into a message here:
        // GetResponseAsync throws WebException. The caller owns the returned stream and must
        // dispose it.
        WebRequest request = CreateHttpRequest(url, HttpMethod.Get);
        var response = await request.GetResponseAsync();

        return response.GetResponseStream();
    }

    public async Task<string> GetStringAsync(string url)
    {
        return await GetStringAsync(url, CancellationToken.None);
    }

    public async Task<string> GetStringAsync(string url, CancellationToken cancellationToken)
    {
        // The body is always decoded as UTF-8, whatever charset the response declares.
        using (Stream responseStream = await GetStreamAsync(url))
        {
            return await CopyToStringAsync(responseStream, Encoding.UTF8, cancellationToken);
        }
    }

    #endregion

    #region Private methods

    private WebRequest CreateHttpRequest(string url, HttpMethod method)
    {
        return CreateHttpRequest(url, method.Method);
    }

    private WebRequest CreateHttpRequest(string url, string method)
    {
        // The cast expects an http or https URL. A URL with another scheme makes WebRequest.Create
        // return a different type, and the cast throws InvalidCastException.
        var request = (HttpWebRequest)WebRequest.Create(url);
        request.Method = method;
        request.Headers = _headers;
        request.Timeout = _timeout;
        request.ReadWriteTimeout = _dataExchangeTimeout;

        // When the user agent is null or empty, the request keeps its own default instead of an
        // empty value.
        if (!string.IsNullOrEmpty(_userAgent))
        {
            request.UserAgent = _userAgent;
        }

        return request;
    }

    /// <summary>
    /// Sets the content type first, then picks a write path. StringContent is re-encoded with a
    /// known length, and any other content is streamed through CopyToAsync. WebException from
    /// either path is wrapped in HttpRequestSenderException.
    /// </summary>
    private async Task WriteContentAsync(WebRequest request, HttpContent content)
    {
        try
        {
            ApplyContentType(request, content);

            if (content is StringContent)
            {
                await StringContentWriteContentAsync(content as StringContent, request);
            }
            else
            {
                await CompatibilityWriteContentAsync(request, content);
            }
        }
        catch (WebException ex)
        {
            throw new HttpRequestSenderException("Error occurred while attaching content to http-request", ex);
        }
    }

    private static void ApplyContentType(WebRequest request, HttpContent content)
    {
        // For StringContent only the media type is applied, since its body is re-encoded as UTF-8;
        // other content keeps its header parameters such as boundary.
        var contentTypeHeaderMediaType = content.Headers.ContentType;
        if (contentTypeHeaderMediaType != null)
        {
            // Example: StringContent with "text/plain; charset=utf-16" sends "text/plain", because
            // its body is written as UTF-8. Multipart content keeps "multipart/form-data;
            // boundary=..." so the parts can still be parsed.
            var contentType = content is StringContent
                ? contentTypeHeaderMediaType.MediaType
                : contentTypeHeaderMediaType.ToString();
            request.ContentType = contentType;
        }
    }

    private async Task CompatibilityWriteContentAsync(WebRequest request, HttpContent content)
    {
        // ContentLength is not set on this path. The stream is disposed in finally, which ends the
        // request body even if the copy throws.
        Stream requestStream = await request.GetRequestStreamAsync();

        try
        {
            await content.CopyToAsync(requestStream);
        }
        finally
        {
            if (requestStream != null)
            {
                requestStream.Dispose();
            }
        }
    }

    private async Task StringContentWriteContentAsync(StringContent content, WebRequest request)
    {
        var stringData = await content.ReadAsStringAsync();

        // Example: "héllo" becomes 6 bytes, because é takes two bytes in UTF-8. ContentLength must
        // be set before GetRequestStreamAsync opens the stream.
        byte[] data = Encoding.UTF8.GetBytes(stringData);
        request.ContentLength = data.Length;

        Stream requestStream = await request.GetRequestStreamAsync();

        try
        {
            await requestStream.WriteAsync(data, 0, data.Length);
            await requestStream.FlushAsync();
        }
        finally
        {
            if (requestStream != null)
            {
                requestStream.Dispose();
            }
        }
    }

    private async Task<HttpResponseMessage> GetResponseAsync(WebRequest request, CancellationToken cancellationToken)
    {
        try
        {
            // A success status reaches the code below. For an error status, HttpWebRequest throws
            // WebException, which is handled in the catch block.
            var webResponse = await request.GetResponseAsync();

            using (var httpWebResponse = (HttpWebResponse)webResponse)
            using (Stream responseStream = httpWebResponse.GetResponseStream())
            {
                // The whole body is buffered, so the response stream and HttpWebResponse can be
                // disposed before the message is returned.
                var resultContent = new ByteArrayContent(await CopyToByteArrayAsync(responseStream, cancellationToken));

                var response = new HttpResponseMessage(httpWebResponse.StatusCode) { Content = resultContent };
                // Only Content-Type is carried over from the response headers; all other response
                // headers are dropped.
                var contentType = httpWebResponse.Headers.Get("Content-Type");

                if (contentType != null)
                {
                    response.Content.Headers.Add("Content-Type", contentType);
                }

                return response;
            }
        }
        catch (WebException ex)
        {
            // A missing Response means the request got no HTTP reply at all, for example a
            // name-resolution failure or a timeout. Any HTTP error status has a response here.
            var webHttpResponse = ex.Response as HttpWebResponse;

            if (webHttpResponse == null)
            {
                throw new HttpRequestSenderException("Error occurred while sending http-request", ex);
            }

            using (Stream responseStream = webHttpResponse.GetResponseStream())
            {
                var resultContent =
                    new ByteArrayContent(await CopyToByteArrayAsync(responseStream, cancellationToken));

                // The error path returns the status code and body without a Content-Type header.
                return new HttpResponseMessage(webHttpResponse.StatusCode) { Content = resultContent };
            }
        }
    }

    private async Task<byte[]> CopyToByteArrayAsync(Stream sourceStream, CancellationToken cancellationToken)
    {
        using (var memoryStream = new MemoryStream())
        {
            // The cancellation token is checked only during this copy, not while waiting for the
            // response headers.
            await sourceStream.CopyToAsync(memoryStream, BufferSize, cancellationToken);

            return memoryStream.ToArray();
        }
    }

    private async Task<string> CopyToStringAsync(Stream sourceStream, Encoding encoding, CancellationToken cancellationToken)
    {
        byte[] contentBytes = await CopyToByteArrayAsync(sourceStream, cancellationToken);

        // Decodes the buffered bytes with the encoding the caller chose; GetStringAsync passes
        // UTF-8.
        return encoding.GetString(contentBytes);
    }

    #endregion
}
