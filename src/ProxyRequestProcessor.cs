/*
 * Serves a raw request named "test" that needs no authentication. The host first calls
 * SetParameters, which copies the session context into the properties and adds CORS headers;
 * Request, Response and the other properties stay null until then. ProcessRequest then returns at
 * once for OPTIONS, forwards the request when a "targetserverurl" header names a configured
 * server, or otherwise runs HandleRequest, which writes ResponseBody. Helpers build
 * multipart-framed or gzip-plus-Base64 bodies, parse UTC dates and read typed query parameters.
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
using Gardalor.Util;
using Gardalor.Util.TaskUtility;

using Newtonsoft.Json;

[RawRequestProcessorRegInfo(RequestName = "test",
                            RequestProcessorType = typeof(ProxyRequestProcessor),
                            NeedAuth = false)]
public class ProxyRequestProcessor : IDisposable, 
                                     IRequestProcessor2,
                                     ILogFormatter
{
    /// <summary>
    /// Evaluated once per instance at construction; SendOkWithMessage sends it as HTML.
    /// </summary>
    public string DefaultMessage = HttpHelper.GetIndexRedirectPage();

    /// <summary>
    /// Shared by the explicit Logger3 property and the lazily filled Logger property, so a logger
    /// set through Logger3 is the one Logger returns.
    /// </summary>
    private IMcLogger _logger;

    /// <summary>
    /// Supplies the server list that IsServerOfConfiguration checks proxy targets against.
    /// </summary>
    private readonly IMultiServerConfigReader _multiServerConfigReader;

    public ProxyRequestProcessor(IMultiServerConfigReader multiServerConfigReader)
    {
        _multiServerConfigReader = multiServerConfigReader;
    }

	#region —оздание запроса

    
    protected ClientSession Session
    {
        get;
        private set;
    }

    protected IEndpointInfo Request
    {
        get;
        private set;
    }

    protected IResponseInfo Response
    {
        get;
        private set;
    }

    protected NetworkType TransportType
    {
        get;
        private set;
    }
    /// <summary>
    /// Not set by ApplyParameters; derived code assigns it before the default HandleRequest sends
    /// it.
    /// </summary>
    protected string ResponseBody
    {
        get;
        set;
    }
    protected IValueStorage AntiFlooder
    {
        get;
        private set;
    }

    protected Dictionary<string, string> QueryParameters
    {
        get;
        private set;
    }
    
    protected User User
    {
        get;
        set;
    }

    protected AuthInfo AuthInfo
    {
        // Recomputed from User on every read, so it throws NullReferenceException before
        // SetParameters has assigned User.
        get
        {
            return User.GetAuthInfo();
        }
    }

	/// <summary>
	/// Overrides that skip the base call also skip AddCorsHeaders, so no CORS headers are added.
	/// </summary>
	protected virtual void OnParametersSet()
	{
        AddCorsHeaders();
    }

	private void ApplyParameters(IUserHolder holder)
	{
		// The direct cast throws InvalidCastException for any IUserHolder that is not a
		// SessionContext.
		var parameters = (SessionContext)holder;
        
        this.Session = parameters.Session;
        this.Request = parameters.ConnectionInfo;
        this.Response = parameters.Endpoints;
        this.QueryParameters = parameters.Headers;
        this.User = parameters.User;
        this.TransportType = holder.TransportType;
        
        // Runs last because AddCorsHeaders reads Request and writes to Response, both assigned
        // just above.
        this.OnParametersSet();

    }

	/// <summary>
	/// ¬озвращает текст запроса в определенном формате  
	/// </summary>
	/// <param name="text">“екст ответа</param>
	/// <returns></returns>
	public static string FormatResponseText(string text)
	{
		// The text fills the template's {0} placeholder; String.Format throws FormatException if
		// the template is not a valid format string.
		return String.Format(HttpHelper.GetErrorPageTemplate(), text);
	}

	protected static byte[] BuildMultipartHeader(string contentType, string subContentType, int contentLength, DateTime timestamp, Guid queryId)
	{
		// Writes the boundary line, then one header per CRLF, then a blank line; for example,
		// contentLength 5 ends the block with "Content-Length: 5\r\n\r\n". Encoding.Default
		// depends on the platform.
		return Encoding.Default.GetBytes(
		    $"{"--myboundary"}\r\nContent-Type: {contentType}\r\nTimestamp: {timestamp.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture)}\r\nBinaryTimestamp: {timestamp.ToBinary()}\r\nZonedTimeStamp: {timestamp.ToString("dd.MM.yyyy HH:mm:ss.fff ZZZZ", CultureInfo.InvariantCulture)}\r\nSubContent-Type: {subContentType}\r\nQueryId: {queryId}\r\nContent-Length: {contentLength}\r\n\r\n"
			);
	}
	
    public static byte[] BuildSimpleMultipartHeader(string contentType, int contentLength, DateTime timestamp)
	{
		// Same framing as BuildMultipartHeader but without the SubContent-Type and QueryId lines.
		return Encoding.Default.GetBytes(
		    $"{"--myboundary"}\r\nContent-Type: {contentType}\r\nTimestamp: {timestamp.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture)}\r\nBinaryTimestamp: {timestamp.ToBinary()}\r\nZonedTimeStamp: {timestamp.ToString("dd.MM.yyyy HH:mm:ss.fff ZZZZ", CultureInfo.InvariantCulture)}\r\nContent-Length: {contentLength}\r\n\r\n"
			);
	}
    #endregion

	#region –азбор запроса
	
	/// <summary>
	/// ѕопытка разобрать входную строку в дату/врем€ UTC
	/// </summary>
	/// <param name="source">¬ходна€ строка</param>
	/// <param name="dateTime">—юда будет записано разобранное значение</param>
	/// <returns>True - если разбор прошел успешно, False - если не удалось разобрать</returns>
	public static bool TryParseDateTime(string source, out DateTime dateTime)
	{
		// Tries the pattern without milliseconds first: "05.03.2021 7:04:09" matches here, and
		// "05.03.2021 07:04:09.250" fails here and matches the second pattern. Both styles give a
		// UTC result with Kind Utc; on failure dateTime is default(DateTime).
		if (DateTime.TryParseExact(
			source, 
			"dd.MM.yyyy H:mm:ss",
			CultureInfo.InvariantCulture, 
			DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, 
			out dateTime)
		)
		{
			return true;
		}

		return DateTime.TryParseExact(
			source, 
			"dd.MM.yyyy H:mm:ss.fff",
			CultureInfo.InvariantCulture, 
			DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, 
			out dateTime
		);
	}
	#endregion

    #region IRequestProcessor2 members

    string IRequestProcessor2.ServiceName
    {
        get { return "httpRequest"; }
    }

    IMcLogger IRequestProcessor2.Logger3
    {
        get
        {
            return _logger;
        }
        set
        {
            _logger = value;
        }
    }

    void IRequestProcessor2.SetParameters(IUserHolder parameters)
    {
        this.ApplyParameters(parameters);
    }

    /// <summary>
    /// Optional; when it is never called, CheckAntiFlood does nothing.
    /// </summary>
    public void SetAntiFlooder(IValueStorage antiFlooder)
    {
        this.AntiFlooder = antiFlooder;
    }

    #endregion

    #region Ѕаза
    
    protected byte[] GetOkResponse()
    {
        return GetTextResponse("OK");
    }

    protected byte[] GetTextResponse(string text)
    {
        byte[] body;
        // StreamWriter with Encoding.UTF8 writes a byte-order mark, so body starts with three
        // preamble bytes, which Content-Length counts.
        using (MemoryStream memoryStream = new MemoryStream())
        {
            using (StreamWriter streamWriter = new StreamWriter(memoryStream, Encoding.UTF8))
            {
                // Needed so ToArray, called before the writer is disposed, sees the written text.
                streamWriter.AutoFlush = true;
                streamWriter.WriteLine(FormatResponseText(text));
                body = memoryStream.ToArray();
            }
        }
        byte[] header = BuildSimpleMultipartHeader("text/html", body.Length, DateTime.UtcNow);
        // Result is the header bytes followed directly by the body bytes.
        byte[] resultBytes = new byte[header.Length + body.Length];
        Buffer.BlockCopy(header, 0, resultBytes, 0, header.Length);
        Buffer.BlockCopy(body, 0, resultBytes, header.Length, body.Length);

        
        return resultBytes;
    }

    [Obsolete("Use the HTTPStatusCode method to explicit status setting in the HTTP response header")]
    protected void SendResponse(string text)
    {
        // Always sends status 200.
        SendResponse(HttpStatusCode.OK, text);
    }

    protected void SendResponse(HttpStatusCode statusCode, string text)
    {
        HttpResponseWriter.WriteResponse(Response, statusCode, text);
    }


    protected void SendResponseWithContentType(HttpStatusCode statusCode, string text, string contentType)
    {
        HttpResponseWriter.WriteResponseWithContentType(Response, statusCode, text, contentType);
    }

    protected void SendDefaultOk()
    {
        var okMessage = HttpHelper.GetSilverlightRedirectPage();
        HttpResponseWriter.WriteHtmlResponse(Response, HttpStatusCode.OK, okMessage);
    }

    protected void SendOkWithMessage()
    {
        HttpResponseWriter.WriteHtmlResponse(Response, HttpStatusCode.OK, DefaultMessage);
    }

    protected void SendRawResponse(HttpStatusCode statusCode, string text, bool appendNewLine = true)
    {
        HttpResponseWriter.WriteRawResponse(Response, statusCode, text, appendNewLine);
    }

    protected void SendCompressedResponse(HttpStatusCode statusCode, string text, bool appendNewLine = true)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        string content;
        using (var compressedStream = new MemoryStream())
        {
            // leaveOpen is true so compressedStream survives zipStream's disposal; disposing
            // zipStream writes the final gzip block before ToArray reads it.
            using (var zipStream = new System.IO.Compression.GZipStream(compressedStream, System.IO.Compression.CompressionMode.Compress, true))
                zipStream.Write(bytes, 0, bytes.Length);
            compressedStream.Position = 0;
            // The gzip bytes go out as Base64 text through the raw writer, not as binary.
            content = Base64Helper.Base64Encode(compressedStream.ToArray());
        }
        HttpResponseWriter.WriteRawResponse(Response, statusCode, content, appendNewLine);
    }       

    // ѕолучить RelayState cookie
    protected Cookie GetRelayStateCookie()
    {
        return Request.Cookies["RelayState"];
    }

    protected void SetNoCacheHeaders()
    {
        Response.SaveCredentials("Cache-Control", "no-cache,no-store,max-age=0,must-revalidate");
        Response.SaveCredentials("Pragma", "no-cache");
        Response.SaveCredentials("Expires", "Sat, 26 Jul 1997 05:00:00 GMT");
    }

    protected void CheckAntiFlood()
    {
        // Only stores an entry keyed by the client IP; with no storage or no remote endpoint it
        // skips silently. For a subclass named FooProcessor the value starts "Raw FooProcessor :".
        var anitFlooder = AntiFlooder;
        if (anitFlooder != null && Request?.RemoteEndPoint != null)
        {
            anitFlooder.SetValue(
                Request.RemoteEndPoint.Address.ToString(),
                $"Raw {this.GetType().Name} : CheckAntiFloodWhenIncorrectLoginOrPassword"
            );
        }
    }

	/// <summary>
	/// Default path when no proxy target header is present; subclasses override it, and the base
	/// sends ResponseBody with status 200 after the anti-flood entry.
	/// </summary>
	public virtual void HandleRequest()
	{
        CheckAntiFlood();
        SendResponse(ResponseBody);
    }

    /// <summary>
    /// Empty hook for subclasses.
    /// </summary>
    public virtual void ApplyQueryIds(IEnumerable<Guid> queryIds)
    {
    }

    #endregion


    #region ILogFormatter implementation

    public IMcLogger Logger
    {
        get
        {
            // Creates the logger on first read unless one was already assigned through Logger3.
            return _logger ?? (_logger = LogHost.GetLogger2("RawRequestProcessor"));
        }
    }

    public string GetFormattedLogStr(string info)
    {
        return info;
    }

    #endregion

    #region ѕолучение и разбор заголовков запроса

    /// <summary>
    /// ѕопытка получить параметр UTC даты/времени из UrlQuery
    /// </summary>
    /// <remarks>
    /// ≈сли при разборе произошла ошибка, то записывает сообщение через
    /// SendResponse
    /// </remarks>
    /// <param name="name">»м€ параметра</param>
    /// <param name="dateTime">“удой будет записана дата (или default)</param>
    /// <returns>False - если разобрать не удалось</returns>
    protected bool TryGetDateParameter(string name, out DateTime dateTime)
    {
        // On every false return, dateTime is DateTime.MinValue and a 400 response has already been
        // written, so callers should only return.
        dateTime = DateTime.MinValue;
        // ≈сли параметра нету:
        if (!QueryParameters.ContainsKey(name))
        {
            SendResponse(HttpStatusCode.BadRequest,
                          "Parameter \"" + name + "\" should be determined in URL query");
            return false;
        }

        // ≈сли удалось разобрать:
        if (TryParseDateTime(QueryParameters[name], out dateTime))
            return true;

        SendResponse(HttpStatusCode.BadRequest,
                          "Parsing \"" + name + "\" parameter has failed");

        return false;
    }

    /// <summary>
    /// ѕопытатьс€ разобрать значение параметра url-запроса
    /// </summary>
    /// <typeparam name="T">тип данных параметра</typeparam>
    /// <param name="name">»м€ параметра</param>
    /// <param name="default">«начение, которое должно быть установлено, если это по какой-то причине невозможно</param>
    /// <returns></returns>
    protected T GetParameter<T>(string name, T @default)
    {
        // A missing key or a failed conversion yields the default; for example,
        // GetParameter("count", 10) with "abc" returns 10, because the catch swallows the
        // converter's exception.
        if (!QueryParameters.ContainsKey(name))
            return @default;

        T result;
        var str = QueryParameters[name];
        var conv = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
        try
        {
            result = (T)conv.ConvertFromString(str);
        }
        catch
        {
            result = @default;
        }
        return result;
    }
    #endregion

	#region ћетоды, вызываемые из требовательных завершени€ запросов
    
    private void AddCorsHeaders()
    {
        // Without an Origin header the request is not cross-origin, so no headers are added.
        if (string.IsNullOrEmpty(Request.Headers["Origin"]))
        {
            return;
        }

        // Allows any origin.
        Response.SaveCredentials("Access-Control-Allow-Origin", "*");
        Response.SaveCredentials("Access-Control-Allow-Methods", "GET, POST");
        Response.SaveCredentials("Access-Control-Allow-Headers", "Origin, Content-Type, Authorization");
    }

	void IDisposable.Dispose()
	{
	}

	#endregion

	#region IRequestProcessor2 members

	void IRequestProcessor2.ProcessRequest(IServerRequestInfo request)
	{
		// Compared in lower case, so "OPTIONS" matches; the CORS headers were already saved in
		// SetParameters and no body is written.
		if (Request.HttpMethod.ToLowerInvariant() == "options")
		{
        return;
		}
	
	    // A forwarded request skips HandleRequest and so never reaches CheckAntiFlood.
	    if (this.TryProxyRequest())
        {
            return;
        }
	    
		this.HandleRequest();
	}

	Exception IRequestProcessor2.ValidateRequest(IServerRequestInfo request)
	{
        // No validation is done; every request is accepted.
        return null;
    }

    private bool TryProxyRequest()
    {
        string _targetServerUrl = Request.Headers.Get("targetserverurl");
        string _targetExternalServerUrl = Request.Headers.Get("targetexternalserverurl");

        // ≈сли в запросе нет url сервера, к которому нужно проксировать запрос, то начинаем обработку запроса
        if (string.IsNullOrEmpty(_targetServerUrl))
        {
            return false;
        }

        // Requests are forwarded only to the servers of this system's configuration
        if (!IsServerOfConfiguration(_targetServerUrl) ||
            (!string.IsNullOrEmpty(_targetExternalServerUrl) && !IsServerOfConfiguration(_targetExternalServerUrl)))
        {
            throw new RequestProcessorException("Target server of the proxy request is not a server of the configuration");
        }

        // Both routing headers are removed from Request.Headers before the forward is made.
        Request.Headers.Remove("targetserverurl");
        if (!string.IsNullOrEmpty(_targetExternalServerUrl))
        {
            Request.Headers.Remove("targetexternalserverurl");
        }

        ServerUrls _targetServerUrls = new ServerUrls(_targetServerUrl, _targetExternalServerUrl);
        
        HttpProxySender _webRequestProxy = new HttpProxySender(this.Session);
        
        // Blocks the current thread until the async forward finishes; the second argument is null.
        bool _isOk = TaskLauncher.RunTaskSynchronously(async () =>
        {
            return await _webRequestProxy.ProxyAsync(_targetServerUrls, null);
        });

        // A failed forward becomes an exception rather than a false return, so the fallback
        // HandleRequest is never run for a proxied request.
        if (!_isOk)
        {
            throw new RequestProcessorException("Internal error during proxy request to target server"); 
        }

        return true;
    }

    private bool IsServerOfConfiguration(string url)
    {
        Uri target;
        if (!Uri.TryCreate(url, UriKind.Absolute, out target))
        {
            return false;
        }

        foreach (SecServer server in _multiServerConfigReader.Servers)
        {
            foreach (Gardalor.Network.NetworkProtocol protocol in new[] { Gardalor.Network.NetworkProtocol.Http, Gardalor.Network.NetworkProtocol.Https })
            {
                ServerUrls serverUrls = server.GetServerUrls(protocol);
                foreach (string serverUrl in new[] { serverUrls.LocalUrl, serverUrls.ExternalUrl })
                {
                    Uri known;
                    if (Uri.TryCreate(serverUrl, UriKind.Absolute, out known) &&
                        Uri.Compare(known, target, UriComponents.SchemeAndServer, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    #endregion
}
