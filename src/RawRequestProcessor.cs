/*
 * Serves a raw HTTP request by sending one HTML, text or script reply through an HttpListener
 * response. It also builds boundary-delimited multipart headers and HTML parts. The host first
 * hands over the request context through IRequestHandler.SetParameters, which fills Context,
 * Request, Response, QueryParams and User. It then calls ProcessRequest, which runs the
 * overridable HandleRequest. By default that step reports the caller's address to an optional
 * anti-flood store and replies with DefaultMessage.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;

/// <summary>
/// The attribute registers this type with NeedAuth set to false, so requests reach it without an
/// authentication step.
/// </summary>
[RawRequestProcessorRegInfo(RequestName = "test", RequestProcessorType = typeof (RawRequestProcessor), NeedAuth = false)]
public class RawRequestProcessor : IDisposable, IRequestHandler, ILogFormatter
{
    public string FormatString = FrameKind._kUOfMnu3jzNPcnSDX6qMaCQ3D6k();
    public string DefaultHtmlMessage = FrameKind._CbEZTsTLGS6BBMunUBZM3vuWeol();
    protected HttpListenerContext Context { get; private set; }
    protected HttpListenerRequest Request { get; private set; }
    protected HttpListenerResponse Response { get; private set; }
    protected string DefaultMessage { get; set; }
    protected IStringSettingsStore AntiFlooder { get; private set; }
    protected Dictionary<string, string> QueryParams { get; private set; }
    protected User User { get; private set; }
    /// <summary>
    /// User is only assigned in ApplyParameters, so reading this before SetParameters throws a
    /// NullReferenceException.
    /// </summary>
    protected AuthInfo CurrentAuthInfo { get { return User.GetAuthInfo(); } } 

    protected virtual void OnParametersSet()
    {
    }

    /// <summary>
    /// The cast assumes a RequestParameterSet and throws InvalidCastException for any other
    /// IUserContext. Every property is assigned before OnParametersSet runs, so overrides can
    /// already read Request, Response and QueryParams.
    /// </summary>
    private void ApplyParameters(IUserContext parameters)
    {
        RequestParameterSet parameterSet = (RequestParameterSet)parameters;
        Context = parameterSet._yb2eAfa4XyoApp7MMGzGiHXKIGz;
        Request = parameterSet._zBq9kWbS8TENfpRcZZl42TbIUJj;
        Response = parameterSet._chPc4qSc5DiI5SlK82J09WWdKmd;
        QueryParams = parameterSet._a69qwuvAVjYzhdmlpmxOpDQcyY0;
        User = parameterSet.User;
        OnParametersSet();
    }

    string IRequestHandler.RequestName { get { return "httpRequest"; } }
    IMcLogger IRequestHandler.Logger
    {
        get { return _logger; }
        set { _logger = value; }
    }

    void IRequestHandler.SetParameters(IUserContext parameters)
    {
        ApplyParameters(parameters);
    }

    public static string FormatHtmlMessage(string message)
    {
        return String.Format(FrameKind._CTjMdLGC87Qzd79cXBrk7ZNHaFU(), message);
    }

    /// <summary>
    /// contentType becomes Content-Type, subContentType becomes SubContent-Type, contentLength is the body length and queryId is
    /// the query id. ToBinary keeps the DateTime Kind, so a reader can rebuild the same instant.
    /// </summary>
    protected static byte[] BuildSubContentHeader(string contentType, string subContentType, int contentLength, DateTime timestamp, Guid queryId)
    {
        // Format slots: 0 is the boundary line, 1 the invariant text timestamp, 2 the length, 3
        // the content type, 4 the binary timestamp, 5 the subcontent type, 6 the query id and 7
        // the zoned timestamp. The trailing empty line separates header from body.
        return
            Encoding.Default.GetBytes(
                String.Format(
                    "{0}\r\nContent-Type: {3}\r\nTimestamp: {1}\r\nBinaryTimestamp: {4}\r\nZonedTimeStamp: {7}\r\nSubContent-Type: {5}\r\nQueryId: {6}\r\nContent-Length: {2}\r\n\r\n",
                    "--myboundary", timestamp.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture),
                    contentLength,
                    contentType,
                    timestamp.ToBinary(),
                    subContentType,
                    queryId,
                    timestamp.ToString("dd.MM.yyyy HH:mm:ss.fff ZZZZ", CultureInfo.InvariantCulture)));
    }

    /// <summary>
    /// Writes the same boundary and header block as BuildSubContentHeader, minus SubContent-Type
    /// and QueryId, encoded with Encoding.Default. contentLength is written as given, so it must
    /// equal the number of body bytes the caller appends.
    /// </summary>
    public static byte[] BuildPartHeader(string contentType, int contentLength, DateTime timestamp)
    {
        return
            Encoding.Default.GetBytes(
                String.Format(
                    "{0}\r\nContent-Type: {3}\r\nTimestamp: {1}\r\nBinaryTimestamp: {4}\r\nZonedTimeStamp: {5}\r\nContent-Length: {2}\r\n\r\n",
                    "--myboundary", timestamp.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture),
                    contentLength,
                    contentType,
                    timestamp.ToBinary(),
                    timestamp.ToString("dd.MM.yyyy HH:mm:ss.fff ZZZZ", CultureInfo.InvariantCulture)));
    }

    public void SetAntiFlooder(IStringSettingsStore antiFlooder)
    {
        AntiFlooder = antiFlooder;
    }

    protected byte[] OkResponse()
    {
        return BuildHtmlPart("OK");
    }

    /// <summary>
    /// Encoding.UTF8 makes the writer emit a byte-order mark, and WriteLine appends a newline. Both
    /// are inside body.Length, so the Content-Length in the header matches the bytes that follow.
    /// The result is header bytes followed directly by body bytes in one array.
    /// </summary>
    protected byte[] BuildHtmlPart(string message)
    {
        byte[] body;
        using (var ms = new MemoryStream())
        using (var sw = new StreamWriter(ms, Encoding.UTF8) { AutoFlush = true })
        {
            sw.WriteLine(FormatHtmlMessage(message));
            body = ms.ToArray();
        }
        byte[] header = BuildPartHeader("text/html", body.Length, DateTime.UtcNow);
        var part = new byte[header.Length + body.Length];
        Buffer.BlockCopy(header, 0, part, 0, header.Length);
        Buffer.BlockCopy(body, 0, part, header.Length, body.Length);
        return part;
    }

    protected void SendMessage(string message)
    {
        // message is passed as a format argument, so braces inside it are not parsed; only
        // FormatString must be a valid format string with slot 0.
        string html = String.Format(FormatString, message);
        SendContent(html, "text/html");
    }

    protected void SendDefaultHtml()
    {
        SendContent(DefaultHtmlMessage, "text/html");
    }

    protected void SendText(string text)
    {
        SendContent(text, "text/plain");
    }

    protected void SendJavaScript(string script)
    {
        SendContent(script, "application/javascript");
    }

    /// <summary>
    /// As in BuildHtmlPart, the bytes include a UTF-8 byte-order mark and a trailing newline.
    /// ContentLength64 is set before writing because HttpListenerResponse rejects changes to it
    /// once output has started.
    /// </summary>
    protected void SendContent(string content, string contentType)
    {
        byte[] bytes;
        using (MemoryStream ms = new MemoryStream())
        using (StreamWriter sw = new StreamWriter(ms, Encoding.UTF8) {AutoFlush = true})
        {
            sw.WriteLine(content);
            bytes = ms.ToArray();
        }
        Response.ContentEncoding = Encoding.UTF8;
        Response.ContentType = contentType;
        Response.ContentLength64 = bytes.Length;
        Response.OutputStream.Write(bytes, 0, bytes.Length);
    }

    protected Cookie GetRelayStateCookie()
    {
        return Request.Cookies["RelayState"];
    }

    protected void AddNoCacheHeaders()
    {
        // The Expires date lies in the past, so the response counts as already expired.
        Response.AddHeader("Cache-Control", "no-cache,no-store,max-age=0,must-revalidate");
        Response.AddHeader("Pragma", "no-cache");
        Response.AddHeader("Expires", "Sat, 26 Jul 1997 05:00:00 GMT");
    }

    protected void NotifyAntiFlooder()
    {
        // The property is read once into a local, so the null check and the SetValue call use the
        // same store. The entry is keyed by the remote IP address, and its value names the
        // concrete subclass.
        IStringSettingsStore @__MainAntiFlooder = AntiFlooder;

        if (@__MainAntiFlooder != null && Request?.RemoteEndPoint != null)
            @__MainAntiFlooder.SetValue(Request.RemoteEndPoint.Address.ToString(), $"Raw {GetType().Name} : CheckAntiFloodWhenIncorrectLoginOrPassword");
    }

    public virtual void HandleRequest()
    {
        NotifyAntiFlooder();
        // DefaultMessage is never assigned here, so unless a subclass sets it, a null argument
        // formats as an empty string.
        SendMessage(DefaultMessage);
    }

    public virtual void ProcessIds(IEnumerable<Guid> ids)
    {
    }

    IMcLogger _logger;
    /// <summary>
    /// Shares _logger with IRequestHandler.Logger: a logger set through the interface is returned
    /// here, otherwise one is created on first use and kept.
    /// </summary>
    public IMcLogger Log { get { return _logger ?? (_logger = ErrorLogger._icK5YEXHH6PtB5kJLSZcqGXitVW("RawRequestProcessor")); } }

    public string GetFormattedLogStr(string info)
    {
        return info;
    }

    /// <summary>
    /// On a missing or unparsable parameter, this method has already sent an HTML reply and left date
    /// as DateTime.MinValue. Callers should only return, not write to the response again.
    /// </summary>
    protected bool TryGetDateParameter(string name, out DateTime date)
    {
        date = DateTime.MinValue;
        if (!QueryParams.ContainsKey(name))
        {
            SendMessage(@"Parameter """ + name + @""" should be determined in URL query");
            return false;
        }
        if (!TryParseDate(QueryParams[name], out date))
        {
            SendMessage(@"Parsing """ + name + @""" parameter has failed");
            return false;
        }
        return true;
    }

    public static bool TryParseDate(string text, out DateTime date)
    {
        // The pattern with milliseconds is tried first, then the one without. H accepts a one- or
        // two-digit hour. The styles treat the text as UTC and return a DateTime with Kind Utc. On
        // failure date is left at default(DateTime).
        if (!DateTime.TryParseExact(text, "dd.MM.yyyy H:mm:ss.fff", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out date) &&
            !DateTime.TryParseExact(text, "dd.MM.yyyy H:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out date))
        {
            return false;
        }
        return true;
    }

    void IDisposable.Dispose()
    {
    }

    void IRequestHandler.ProcessRequest(IServerConnectionInfo request)
    {
        // The connection argument is ignored; all request data comes from what SetParameters
        // stored.
        HandleRequest();
    }

    Exception IRequestHandler.ValidateRequest(IServerConnectionInfo request)
    {
        // Returning null reports no validation error, so every request is accepted for processing.
        return null;
    }
}
