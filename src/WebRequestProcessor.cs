/*
 * Base HTTP request processor, registered under the request name "test" without authentication,
 * that answers with an HTML page built from PageTemplate and DefaultMessage. It is prepared in one
 * of two ways: the constructor that takes a listener context, or, when the resolver creates it
 * empty, IRequestProcessor.SetParameters. Both paths run _Initialize, which copies the context,
 * request, response, query and auth info and then calls the OnInitialize hook. Subclasses write
 * UTF-8 bodies through the Send helpers, build multipart-style parts headed by "--myboundary"
 * through the Build helpers, and read dates from the URL query through TryGetDateParameter.
 */
using System;
using System.Net;
using System.Globalization;
using System.Text;
using System.IO;
using System.Collections.Generic;

using Gardalor;
using Gardalor.ClientServer;



[RawRequestProcessorRegInfo(NeedAuth = false, RequestName = "test", RequestProcessorType = typeof(WebRequestProcessor))]
public class WebRequestProcessor : IDisposable, IRequestProcessor, ILogFormatter
{
    protected HttpListenerContext ListenerContext;
    protected HttpListenerRequest Request;
    protected HttpListenerResponse Response;

    protected string DefaultMessage;

    protected AuthInfo UserAuthInfo;

    /// <summary>
    /// Query parameters by name, taken from the request context; TryGetDateParameter looks keys up
    /// here.
    /// </summary>
    protected Dictionary<string, string> _urlQuery;

    protected ITextStorage AntiFlooder;

    private IMcLogger _logger;

    /// <summary>
    /// Used by SendFormattedPage as the format string, with the target as argument {0}.
    /// </summary>
    public string PageTemplate = UrlBuilder.GetPageTemplate();

    public string DefaultPage = UrlBuilder.GetDefaultPage();



    /// <summary>
    /// When pageUrl is omitted, DefaultMessage stays null and HandleRequest fills the page
    /// placeholder with an empty string.
    /// </summary>
    public WebRequestProcessor(HttpListenerContext context, string pageUrl = null)
    {
        _Initialize(new HttpRequestContext(context));
        DefaultMessage = pageUrl;
    }

    public WebRequestProcessor()
    {
    }

    protected virtual void OnInitialize()
    {
    }

    /// <summary>
    /// The cast raises InvalidCastException for any IRequestContext that is not an
    /// HttpRequestContext. OnInitialize runs last so that overrides can use every copied field.
    /// </summary>
    private void _Initialize(IRequestContext parameters)
    {
        var ourParams = (HttpRequestContext)parameters;

        ListenerContext = ourParams.HttpContext;
        Request = ourParams.Request;
        Response = ourParams.Response;
        _urlQuery = ourParams.UrlQuery;

        UserAuthInfo = parameters.HelloPacketAuthInfo;

        OnInitialize();
    }


    public static string BuildHtmlBody(string stringPart)
    {
        return string.Format(UrlBuilder.GetResponseBodyTemplate(), stringPart);
    }



    /// <summary>
    /// Builds a part header: the boundary line, headers each ending in CRLF, then an empty line.
    /// Content-Length is whatever the caller passes and is not checked against any body. Timestamp
    /// has second precision, BinaryTimestamp is DateTime.ToBinary, and ZonedTimeStamp adds
    /// milliseconds.
    /// </summary>
    protected static byte[] _CreateDataPacketForBodyWithDateTimeStringAndDateTimeBinaryFormats(string contentType, string subContentType, int contentLength, DateTime timestamp, Guid queryId)
    {
        return
            Encoding.Default
                .GetBytes(
                    string.Format
                        (
                            "{0}\r\nContent-Type: {3}\r\nTimestamp: {1}\r\nBinaryTimestamp: {4}\r\nZonedTimeStamp: {7}\r\nSubContent-Type: {5}\r\nQueryId: {6}\r\nContent-Length: {2}\r\n\r\n",
                            "--myboundary",
                            timestamp.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture),
                            contentLength,
                            contentType,
                            timestamp.ToBinary(),
                            subContentType,
                            queryId,
                            timestamp.ToString("dd.MM.yyyy HH:mm:ss.fff ZZZZ", CultureInfo.InvariantCulture)
                        )
                );
    }

    /// <summary>
    /// Same layout as the method above, without the SubContent-Type and QueryId lines.
    /// </summary>
    public static byte[] BuildResponseHeader(string contentType, int contentLength, DateTime timestamp)
    {
        return
            Encoding.Default
                .GetBytes(
                    string.Format
                        (
                            "{0}\r\nContent-Type: {3}\r\nTimestamp: {1}\r\nBinaryTimestamp: {4}\r\nZonedTimeStamp: {5}\r\nContent-Length: {2}\r\n\r\n",
                            "--myboundary",
                            timestamp.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture),
                            contentLength,
                            contentType,
                            timestamp.ToBinary(),
                            timestamp.ToString("dd.MM.yyyy HH:mm:ss.fff ZZZZ", CultureInfo.InvariantCulture)
                        )
                );
    }



    string IRequestProcessor.ProcessorName { get { return "httpRequest"; } } 

    IMcLogger IRequestProcessor.Logger2 { get { return _logger; } set { _logger = value; } }


    void IRequestProcessor.SetParameters(IRequestContext parameters)
    {
        _Initialize(parameters);
    }

    public void SetAntiFlooder(ITextStorage antiFlooder)
    {
        AntiFlooder = antiFlooder;
    }


    protected byte[] GetOkResponse()
    {
        return BuildHtmlResponse("OK");
    }

    /// <summary>
    /// Concatenates header and body into one array. A 120-byte header and a 30-byte body give 150
    /// bytes, with the body starting at offset 120. The header's Content-Length counts the body
    /// only.
    /// </summary>
    protected byte[] BuildHtmlResponse(string stringPart)
    {
        using (var ms = new MemoryStream())
        using (var sw = new StreamWriter(ms, Encoding.UTF8))
        {
            sw.AutoFlush = true;
            sw.WriteLine(BuildHtmlBody(stringPart));

            // Encoding.UTF8 writes a byte order mark at the start of the stream, so body holds
            // those three bytes plus the line break added by WriteLine.
            byte[] body = ms.ToArray();

            byte[] packet =
                BuildResponseHeader("text/html", body.Length, DateTime.UtcNow);

            var resultBytes = new byte[packet.Length + body.Length];
            Buffer.BlockCopy(packet, 0, resultBytes, 0, packet.Length);
            Buffer.BlockCopy(body, 0, resultBytes, packet.Length, body.Length);
            return resultBytes;
        }
    }


    protected void SendFormattedPage(string redirectToTarget)
    {
        string responseHtml = string.Format(PageTemplate, redirectToTarget);
        SendResponse(responseHtml, "text/html");
    }

    protected void SendDefaultPage()
    {
        SendResponse(DefaultPage, "text/html");
    }

    protected void SendPlainText(string answerString)
    {
        SendResponse(answerString, "text/plain");
    }

    protected void SendScript(string jsText)
    {
        SendResponse(jsText, "application/javascript");
    }

    protected void SendResponse(string answerString, string contentType)
    {
        byte[] outData;
        using (var ms = new MemoryStream())
        using (var sw = new StreamWriter(ms, Encoding.UTF8))
        {
            // AutoFlush pushes each write into the MemoryStream, so ToArray sees the full text
            // while the writer is still open.
            sw.AutoFlush = true;
            sw.WriteLine(answerString);

            outData = ms.ToArray();
        }

        Response.ContentEncoding = Encoding.UTF8;
        Response.ContentType = contentType;
        // ContentLength64 is set to the exact byte count, including the byte order mark and
        // trailing newline, before the single write.
        Response.ContentLength64 = outData.Length;

        Response.OutputStream.Write(outData, 0, outData.Length);
    }

    protected Cookie GetRelayStateCookie()
    {
        // The cookie collection returns null when no cookie with this name was sent.
        return Request.Cookies["RelayState"];
    }

    protected void AddNoCacheHeaders()
    {
        Response.AddHeader("Cache-Control", "no-cache,no-store,max-age=0,must-revalidate");
        Response.AddHeader("Pragma", "no-cache");
        Response.AddHeader("Expires", "Sat, 26 Jul 1997 05:00:00 GMT");               
    }

    /// <summary>
    /// Records the client IP in the flood monitor. It does nothing when no monitor was set or the
    /// remote endpoint is unknown.
    /// </summary>
    protected void ReportClientAddress()
    {
        var antiFlooder = AntiFlooder;
        if (antiFlooder == null)
        {
            return;
        }

        if (Request != null && Request.RemoteEndPoint != null)
        {
            antiFlooder.WriteText(Request.RemoteEndPoint.Address.ToString());
        }
    }



    /// <summary>
    /// Default action reached through IRequestProcessor.ProcessRequest; subclasses override it.
    /// </summary>
    public virtual void HandleRequest()
    {
        ReportClientAddress();
        SendFormattedPage(DefaultMessage);
    }

    public virtual void ApplyGuidFilter(IEnumerable<Guid> databasesIds)
    {
    }


    public IMcLogger Logger
    {
        // Uses the logger injected through Logger2 if one was set; otherwise it creates a default
        // logger once and keeps it.
        get { return _logger ?? (_logger = SourceLogManager.GetLogger("RawRequestProcessor")); }
    }

    public string GetFormattedLogStr(string info)
    {
        return info;
    }



    /// <summary>
    /// On failure it sends an explanatory page itself and returns false, so callers should stop
    /// without writing another response. value is DateTime.MinValue when the key is missing.
    /// </summary>
    protected bool TryGetDateParameter
    (
        string parameterName,
        out DateTime value
    )
    {
        value = DateTime.MinValue;
        if (!_urlQuery.ContainsKey(parameterName))
        {
            SendFormattedPage("Parameter \"" + parameterName + "\" should be determined in URL query");
            return false;
        }

        if (!TryParseDateParameter(_urlQuery[parameterName], out value))
        {
            SendFormattedPage("Parsing \"" + parameterName + "\" parameter has failed");
            return false;
        }

        return true;
    }

    /// <summary>
    /// The pattern with three fractional-second digits is tried first, then the one without; H
    /// accepts a one- or two-digit hour. Both treat the text as UTC and yield a Utc DateTime. Any
    /// other input, including null, returns false.
    /// </summary>
    public static bool TryParseDateParameter(string inputStr, out DateTime value)
    {
        if (
                !DateTime.TryParseExact
                (
                    inputStr,
                    "dd.MM.yyyy H:mm:ss.fff",
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal,
                    out value
                ) &&
                !DateTime.TryParseExact
                (
                    inputStr,
                    "dd.MM.yyyy H:mm:ss",
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal,
                    out value
                )
            )
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// There is nothing to release; RawServerWorker calls Dispose after each request either way.
    /// </summary>
    void IDisposable.Dispose()
    {
    }

    void IRequestProcessor.ProcessRequest(IServerConnectionInfo request)
    {
        HandleRequest();
    }

    /// <summary>
    /// Returning null makes RawServerWorker signal OnCompleted and then run HandleRequest.
    /// </summary>
    Exception IRequestProcessor.ValidateRequest(IServerConnectionInfo request)
    {
        // Ничего не проверяем.
        return null;
    }
}
