using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;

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
    protected AuthInfo CurrentAuthInfo { get { return User.GetAuthInfo(); } } 

    protected virtual void OnParametersSet()
    {
    }

    private void ApplyParameters(IUserContext a)
    {
        // Throws InvalidCastException unless the context is a RequestParameterSet. OnParametersSet
        // runs only after every property below has been filled in.
        RequestParameterSet b = (RequestParameterSet)a;
        Context = b._yb2eAfa4XyoApp7MMGzGiHXKIGz;
        Request = b._zBq9kWbS8TENfpRcZZl42TbIUJj;
        Response = b._chPc4qSc5DiI5SlK82J09WWdKmd;
        QueryParams = b._a69qwuvAVjYzhdmlpmxOpDQcyY0;
        User = b.User;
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

    public static string FormatHtmlMessage(string a)
    {
        return String.Format(FrameKind._CTjMdLGC87Qzd79cXBrk7ZNHaFU(), a);
    }

    /// <summary>
    /// Argument a becomes Content-Type, b becomes SubContent-Type, c is the body length and e is
    /// the query id. ToBinary keeps the DateTime Kind, so a reader can rebuild the same instant.
    /// </summary>
    protected static byte[] BuildSubContentHeader(string a, string b, int c, DateTime d, Guid e)
    {
        return
            Encoding.Default.GetBytes(
                String.Format(
                    "{0}\r\nContent-Type: {3}\r\nTimestamp: {1}\r\nBinaryTimestamp: {4}\r\nZonedTimeStamp: {7}\r\nSubContent-Type: {5}\r\nQueryId: {6}\r\nContent-Length: {2}\r\n\r\n",
                    "--myboundary", d.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture),
                    c,
                    a,
                    d.ToBinary(),
                    b,
                    e,
                    d.ToString("dd.MM.yyyy HH:mm:ss.fff ZZZZ", CultureInfo.InvariantCulture)));
    }

    /// <summary>
    /// The boundary text must match the one in the multipart stream's Content-Type header, or
    /// clients cannot split the frames.
    /// </summary>
    public static byte[] BuildPartHeader(string a, int b, DateTime c)
    {
        return
            Encoding.Default.GetBytes(
                String.Format(
                    "{0}\r\nContent-Type: {3}\r\nTimestamp: {1}\r\nBinaryTimestamp: {4}\r\nZonedTimeStamp: {5}\r\nContent-Length: {2}\r\n\r\n",
                    "--myboundary", c.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture),
                    b,
                    a,
                    c.ToBinary(),
                    c.ToString("dd.MM.yyyy HH:mm:ss.fff ZZZZ", CultureInfo.InvariantCulture)));
    }

    public void SetAntiFlooder(IStringSettingsStore antiFlooder)
    {
        AntiFlooder = antiFlooder;
    }

    protected byte[] OkResponse()
    {
        return BuildHtmlPart("OK");
    }

    protected byte[] BuildHtmlPart(string a)
    {
        byte[] b;
        using (var ms = new MemoryStream())
        using (var sw = new StreamWriter(ms, Encoding.UTF8) { AutoFlush = true })
        {
            sw.WriteLine(FormatHtmlMessage(a));
            b = ms.ToArray();
        }
        // Content-Length counts the UTF-8 body bytes, including the line break added by WriteLine.
        // The StreamWriter here writes no byte-order mark, so the body is just the encoded text.
        byte[] c = BuildPartHeader("text/html", b.Length, DateTime.UtcNow);
        var d = new byte[c.Length + b.Length];
        Buffer.BlockCopy(c, 0, d, 0, c.Length);
        Buffer.BlockCopy(b, 0, d, c.Length, b.Length);
        return d;
    }

    protected void SendMessage(string a)
    {
        string b = String.Format(FormatString, a);
        SendContent(b, "text/html");
    }

    protected void SendDefaultHtml()
    {
        SendContent(DefaultHtmlMessage, "text/html");
    }

    protected void SendText(string a)
    {
        SendContent(a, "text/plain");
    }

    protected void SendJavaScript(string a)
    {
        SendContent(a, "application/javascript");
    }

    protected void SendContent(string a, string b)
    {
        byte[] c;
        using (MemoryStream ms = new MemoryStream())
        using (StreamWriter sw = new StreamWriter(ms, Encoding.UTF8) {AutoFlush = true})
        {
            sw.WriteLine(a);
            c = ms.ToArray();
        }
        Response.ContentEncoding = Encoding.UTF8;
        Response.ContentType = b;
        // The length must be set before writing and must match the bytes written exactly,
        // including the trailing line break.
        Response.ContentLength64 = c.Length;
        Response.OutputStream.Write(c, 0, c.Length);
    }

    protected Cookie GetRelayStateCookie()
    {
        return Request.Cookies["RelayState"];
    }

    protected void AddNoCacheHeaders()
    {
        Response.AddHeader("Cache-Control", "no-cache,no-store,max-age=0,must-revalidate");
        Response.AddHeader("Pragma", "no-cache");
        // An Expires date in the past makes clients that ignore Cache-Control treat the reply as
        // already stale.
        Response.AddHeader("Expires", "Sat, 26 Jul 1997 05:00:00 GMT");
    }

    protected void NotifyAntiFlooder()
    {
        IStringSettingsStore @__MainAntiFlooder = AntiFlooder;

        // The flood guard is told only when a store has been given and the caller's endpoint is
        // known. Each report is keyed by the caller's IP address text, so repeated calls from one
        // address share a key.
        if (@__MainAntiFlooder != null && Request?.RemoteEndPoint != null)
            @__MainAntiFlooder.SetValue(Request.RemoteEndPoint.Address.ToString(), $"Raw {GetType().Name} : CheckAntiFloodWhenIncorrectLoginOrPassword");
    }

    /// <summary>
    /// The default handler treats any request that reaches it as suspicious. It reports the caller
    /// before answering with DefaultMessage, which stays null unless a subclass sets it.
    /// </summary>
    public virtual void HandleRequest()
    {
        NotifyAntiFlooder();
        SendMessage(DefaultMessage);
    }

    public virtual void ProcessIds(IEnumerable<Guid> a)
    {
    }

    IMcLogger _logger;
    /// <summary>
    /// The logger is created on first use, unless one has already been set through
    /// IRequestHandler.Logger.
    /// </summary>
    public IMcLogger Log { get { return _logger ?? (_logger = ErrorLogger._icK5YEXHH6PtB5kJLSZcqGXitVW("RawRequestProcessor")); } }

    public string GetFormattedLogStr(string info)
    {
        return info;
    }

    /// <summary>
    /// On a missing or unparsable parameter, this method has already sent an HTML reply and left b
    /// as DateTime.MinValue. Callers should only return, not write to the response again.
    /// </summary>
    protected bool TryGetDateParameter(string a, out DateTime b)
    {
        b = DateTime.MinValue;
        if (!QueryParams.ContainsKey(a))
        {
            SendMessage(@"Parameter """ + a + @""" should be determined in URL query");
            return false;
        }
        if (!TryParseDate(QueryParams[a], out b))
        {
            SendMessage(@"Parsing """ + a + @""" parameter has failed");
            return false;
        }
        return true;
    }

    public static bool TryParseDate(string a, out DateTime b)
    {
        // Tries the millisecond form first, then the seconds-only form. "H" accepts one- or
        // two-digit hours, but day and month need two digits. With AssumeUniversal plus
        // AdjustToUniversal, text without a zone is read as UTC, and the result has Kind Utc. For
        // example, "05.03.2020 7:04:09" parses as 07:04:09 UTC.
        if (!DateTime.TryParseExact(a, "dd.MM.yyyy H:mm:ss.fff", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out b) &&
            !DateTime.TryParseExact(a, "dd.MM.yyyy H:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out b))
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
        HandleRequest();
    }

    Exception IRequestHandler.ValidateRequest(IServerConnectionInfo request)
    {
        return null;
    }
}
