/*
 * Writes short text replies with a status code and content type as UTF-8 to either an
 * HttpListenerResponse or an IResponseInfo. It also forwards a request to another server and
 * streams that server's answer back. The proxy works in fixed steps: build the outgoing request,
 * forward a POST body, copy headers, then pump bytes into the writer obtained from the frame
 * reader. The copy buffer grows when that writer's fill ratio is high.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Gardalor.Util;

public static class HttpResponseWriter
{
    /// <summary>
    /// Name of the logger that proxy web and IO errors are written to at debug level.
    /// </summary>
    private const string LoggerName = "RawRequestProcessor";
    private const int ChunkMaxTime = 500;

    /// <summary>
    /// The HttpListenerResponse forms always end the content with Environment.NewLine.
    /// </summary>
    public static void WriteText(HttpListenerResponse response,
        HttpStatusCode statusCode,
        string content)
    {
        SendAnswer(response, content, statusCode, "text/plain");
    }

    public static void WriteWithContentType(HttpListenerResponse response,
        HttpStatusCode statusCode,
        string contentType,
        string content)
    {
        SendAnswer(response, content, statusCode, contentType);
    }

    public static void WriteJavaScript(HttpListenerResponse response,
        HttpStatusCode statusCode,
        string content)
    {
        SendAnswer(response, content, statusCode, "application/javascript");
    }

    public static void WriteHtml(HttpListenerResponse response,
        HttpStatusCode statusCode,
        string content)
    {
        SendAnswer(response, content, statusCode, "text/html");
    }

    // The same replies written to a connection's IResponseInfo (the raw request processors answer
    // through it).
    public static void WriteResponse(IResponseInfo response, HttpStatusCode statusCode, string content)
    {
        SendAnswer(response, content, statusCode, "text/plain", true);
    }

    public static void WriteResponseWithContentType(IResponseInfo response, HttpStatusCode statusCode, string content, string contentType)
    {
        SendAnswer(response, content, statusCode, contentType, true);
    }

    public static void WriteHtmlResponse(IResponseInfo response, HttpStatusCode statusCode, string content)
    {
        SendAnswer(response, content, statusCode, "text/html", true);
    }

    /// <summary>
    /// The text is written as it is; appendNewLine adds the line end the other replies always have.
    /// </summary>
    public static void WriteRawResponse(IResponseInfo response, HttpStatusCode statusCode, string content, bool appendNewLine)
    {
        SendAnswer(response, content, statusCode, "text/plain", appendNewLine);
    }

    /// <summary>
    /// Sends the status and the message, then closes the response.
    /// </summary>
    public static void SendErrorAndCloseConnection(IResponseInfo response, HttpStatusCode statusCode, string message)
    {
        SendAnswer(response, message, statusCode, "text/plain", true);
        response.Close();
    }

    /// <summary>
    /// ContentLength64 is the UTF-8 byte count, not the character count: "é" with a Windows line
    /// end is 2 + 2 = 4 bytes.
    /// </summary>
    private static void SendAnswer(IResponseInfo response, string content, HttpStatusCode statusCode, string contentType, bool appendNewLine)
    {
        var encoded = System.Text.Encoding.UTF8.GetBytes(appendNewLine ? content + Environment.NewLine : content);
        response.ContentEncoding = System.Text.Encoding.UTF8;
        response.ContentType = contentType;
        response.StatusCode = (int)statusCode;
        response.ContentLength64 = encoded.Length;
        response.OutputStream.Write(encoded, 0, encoded.Length);
    }

    /// <summary>
    /// A StreamWriter using Encoding.UTF8 on an empty stream first writes the three-byte byte order
    /// mark, so this body starts with it and its length includes it.
    /// </summary>
    private static void SendAnswer(HttpListenerResponse response,
        string content,
        HttpStatusCode statusCode,
        string contentType)
    {
        byte[] encoded;
        using (var memoryStream = new MemoryStream())
        {
            // AutoFlush pushes the WriteLine output into memoryStream, so ToArray sees all of it
            // before the writer is disposed.
            using (var writer = new StreamWriter(memoryStream,
                System.Text.Encoding.UTF8) { AutoFlush = true })
            {
                writer.WriteLine(content);
                encoded = memoryStream.ToArray();
            }
        }

        response.ContentEncoding = System.Text.Encoding.UTF8;

        response.ContentType = contentType;
        response.StatusCode = (int)statusCode;
        response.ContentLength64 = encoded.Length;
        response.OutputStream.Write(encoded, 0, encoded.Length);
    }

    public static void ProxyRequest(HttpListenerContext context, IStreamFrameReader bufferfactory, string targetUrl, int timeout)
    {
        try
        {
            var response = context.Response;
            var request = context.Request;

            // The writer returned here wraps the client's output stream and is disposed when the
            // block ends, however it ends.
            using (var targetStream = bufferfactory.ReadFrame(response.OutputStream, 3, 0))
            {
                // The flag is appended with '&', so RawUrl is expected to carry a query already:
                // "/live?id=1" becomes targetUrl + "/live?id=1&localrequest=true".
                var hRequest = (HttpWebRequest)WebRequest.Create(targetUrl + request.RawUrl + "&localrequest=true");
                hRequest.Method = request.HttpMethod;
                hRequest.Timeout = timeout;
                hRequest.ReadWriteTimeout = timeout;
                hRequest.KeepAlive = false;

                if (request.Cookies.Count > 0)
                {
                    hRequest.CookieContainer = new CookieContainer();
                    hRequest.CookieContainer.Add(hRequest.RequestUri, request.Cookies);
                }

                // No proxy and no Nagle delay for the forwarded request.
                hRequest.Proxy = null;
                hRequest.ServicePoint.UseNagleAlgorithm = false;

                // Only POST bodies are forwarded. Length and type are set before GetRequestStream,
                // and the body is copied in 4 KiB blocks.
                if (request.HttpMethod == "POST")
                {
                    hRequest.ContentLength = request.ContentLength64;
                    hRequest.ContentType = request.ContentType;
                    var buffer = new byte[4096];


                    // Get the stream containing content sent to the server.
                    var dataStream = hRequest.GetRequestStream();

                    using (var inputstream = request.InputStream)
                    {
                        int count;

                        while ((count = inputstream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            // Write the data to the request stream.
                            dataStream.Write(buffer, 0, count);
                        }
                    }
                }

                // The client's input stream is closed for every method, whether or not a body was
                // forwarded.
                request.InputStream.Close();

                try
                {
                    // Send the request and get response.
                    var hResponse = (HttpWebResponse)hRequest.GetResponse();

                    // Get the stream containing content returned by the server.
                    var proxyStream = hResponse.GetResponseStream();

                    if (proxyStream == null)
                    {
                        LogHost.LogError("Не удалось получить прокси стрим (proxyStream is null)");
                        return;
                    }

                    response.SendChunked = true;
                    response.ContentType = hResponse.ContentType;

                    if (hResponse.ContentLength > 0)
                    {
                        response.ContentLength64 = hResponse.ContentLength;
                    }

                    if (!string.IsNullOrEmpty(hResponse.CharacterSet))
                    {
                        response.ContentEncoding = System.Text.Encoding.GetEncoding(hResponse.CharacterSet);
                    }

                    // Headers already on the response, and those the framework restricts for
                    // responses, are skipped.
                    foreach (string key in hResponse.Headers.AllKeys)
                    {
                        if (!response.Headers.AllKeys.Contains(key) && !WebHeaderCollection.IsRestricted(key, true))
                        {
                            response.AddHeader(key, hResponse.Headers[key]);
                        }
                    }

                    var buffer = new byte[4096];
                    int read;

                    double lb = 0;

                    var ticker = Environment.TickCount;

                    // Copying stops at the end of the upstream stream or when the writer refuses a
                    // block.
                    while ((read = proxyStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        if (!targetStream.Write(buffer, 0, read, true))
                        {
                            break;
                        }

                        // When TimeUtils.RestartIfTimeOrEqual returns true for ticker and 5000, lb
                        // is refreshed to a quarter of the writer's fill ratio.
                        if (TimeUtils.RestartIfTimeOrEqual(ref ticker, 5000d))
                        {
                            lb = targetStream.GetFillRatio() / 4;
                        }

                        // The buffer doubles only after a full read, while twice its size is still
                        // below lb and it is under 64 KiB. With lb = 20000 it grows from 4096 to
                        // 8192 to 16384 and stops, since 32768 is not below 20000. It can reach
                        // 65536 at most.
                        if (buffer.Length * 2 < lb && read == buffer.Length && buffer.Length < 65536)
                        {
                            buffer = new byte[buffer.Length * 2];
                        }
                    }
                }
                finally
                {
                    // Abort runs however the copy ends, including an early break or an exception.
                    hRequest.Abort();
                }
            }
        }
        catch (WebException e)
        {
            // Only web and IO errors are absorbed; any other exception reaches the caller.
            LogHost.GetLogger2(LoggerName).LogDebug(e.Message);
        }
        catch (IOException e)
        {
            LogHost.GetLogger2(LoggerName).LogDebug(e.Message);
        }
    }
}
