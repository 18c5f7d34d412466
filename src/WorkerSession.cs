/*
 * Base handler for raw HTTP requests that a derived processor builds on. SetParameters must run
 * before any handling, because every response helper reads the request, response, query and user
 * properties that ApplyParameters copies out of the HttpRequestContext. ProcessRequest then calls
 * the virtual HandleRequest. The default HandleRequest records a failed login with the
 * anti-flooder and answers with ForbiddenMessage. Other helpers build multipart part headers with
 * the "--myboundary" separator, write text, HTML or script responses, and read typed query
 * parameters, answering 400 themselves when a required date is missing or unreadable.
 */
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

[RawRequestProcessorRegInfo(NeedAuth = false, RequestName = "test", RequestProcessorType = typeof(WorkerSession))]
public class WorkerSession : IDisposable, IRequestProcessor, ILogFormatter
{
	#region Поля

	/// <summary>
	/// Computed once for each instance at construction and written by SendDefaultResponse; being
	/// public, it can be replaced before the response is sent.
	/// </summary>
	public string DefaultResponseText = HttpHelper.GetWebRedirectPage();

	/// <summary>
	/// Ссылка на запрос
	/// </summary>
	HttpListenerContext _httpContext;

	/// <summary>
	/// Запрос
	/// </summary>
	HttpListenerRequest _httpRequest;

	/// <summary>
	/// Ответ
	/// </summary>
	HttpListenerResponse _httpResponse;

	/// <summary>
	/// Сообщение клиенту в случае ошибки с кодом 403
	/// </summary>
	string _forbiddenMessage;

	AntiFlooder _floodProtection;
	Dictionary<string, string> _queryParameters;

	IMcLogger _logger;

	#endregion Поля

	#region Свойства

	/// <summary>
	/// Ссылка на запрос
	/// </summary>
	protected HttpListenerContext HttpContext
	{
		get { return _httpContext; }
		private set { _httpContext = value; }
	}

	/// <summary>
	/// Запрос
	/// </summary>
	protected HttpListenerRequest HttpRequest
	{
		get { return _httpRequest; }
		private set { _httpRequest = value; }
	}

	/// <summary>
	/// Ответ
	/// </summary>
	protected HttpListenerResponse HttpResponse
	{
		get { return _httpResponse; }
		private set { _httpResponse = value; }
	}

	/// <summary>
	/// Сообщение клиенту в случае ошибки с кодом 403
	/// </summary>
	protected string ForbiddenMessage
	{
		get { return _forbiddenMessage; }
		set { _forbiddenMessage = value; }
	}

	protected AntiFlooder FloodProtection
	{
		get { return _floodProtection; }
		private set { _floodProtection = value; }
	}

	protected Dictionary<string, string> QueryParameters
	{
		get { return _queryParameters; }
		private set { _queryParameters = value; }
	}

	/// <summary>
	/// Set only by ApplyParameters, so CurrentAuthInfo dereferences null if it is read before
	/// SetParameters has run.
	/// </summary>
	protected User User { get; private set; }

	protected AuthInfo CurrentAuthInfo
	{
		get { return User.GetAuthInfo(); }
	}
	#endregion Свойства

	#region Методы

	/// <summary>
	/// Вызывается в случае, если требуется нечто перед
	/// вызовом метода обработки get/post запроса.
	/// </summary>
	protected virtual void OnBeforeProcess()
	{

	}

	/// <summary>
	/// The cast throws InvalidCastException for any IUserContext that is not an HttpRequestContext.
	/// OnBeforeProcess runs last so that an override already sees every property filled in.
	/// </summary>
	private void ApplyParameters(IUserContext context)
	{
		HttpRequestContext requestContext = (HttpRequestContext)context;

		HttpContext = requestContext.HttpContext;
		HttpRequest = requestContext.HttpRequest;
		HttpResponse = requestContext.HttpResponse;
		QueryParameters = requestContext.QueryParameters;
		User = requestContext.User;

		OnBeforeProcess();
	}

	#region Статические

	/// <summary>
	/// The message is passed as the single format argument of the error-page template, so the
	/// template decides where it appears.
	/// </summary>
	public static string BuildHtmlPage(string message)
	{
		return string.Format(HttpHelper.GetErrorPageTemplate(), message);
	}

	/// <summary>
	/// Same layout as BuildPartHeader plus the SubContent-Type and QueryId lines. The trailing
	/// blank line ends the header, so the body bytes must follow directly and contentLength must
	/// equal their count. The header text is encoded with Encoding.Default.
	/// </summary>
	protected static byte[] BuildSubContentPartHeader(string contentType, string subContentType, int contentLength, DateTime timestamp, Guid queryId)
	{
		string header = $"{"--myboundary"}\r\nContent-Type: {contentType}\r\nTimestamp: {timestamp.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture)}\r\nBinaryTimestamp: {timestamp.ToBinary()}\r\nZonedTimeStamp: {timestamp.ToString("dd.MM.yyyy HH:mm:ss.fff ZZZZ", CultureInfo.InvariantCulture)}\r\nSubContent-Type: {subContentType}\r\nQueryId: {queryId}\r\nContent-Length: {contentLength}\r\n\r\n";
		return Encoding.Default.GetBytes(header);
	}

	public static byte[] BuildPartHeader(string contentType, int contentLength, DateTime timestamp)
	{
		string header = $"{"--myboundary"}\r\nContent-Type: {contentType}\r\nTimestamp: {timestamp.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture)}\r\nBinaryTimestamp: {timestamp.ToBinary()}\r\nZonedTimeStamp: {timestamp.ToString("dd.MM.yyyy HH:mm:ss.fff ZZZZ", CultureInfo.InvariantCulture)}\r\nContent-Length: {contentLength}\r\n\r\n";
		return Encoding.Default.GetBytes(header);
	}

	/// <summary>
	/// Tries the seconds-only form first, then the form with three-digit milliseconds. The hour may
	/// have one or two digits, and the text is read as UTC with Kind set to Utc. When both forms
	/// fail, value is left at default(DateTime).
	/// </summary>
	public static bool TryParseDateTime(string text, out DateTime value)
	{
		if (DateTime.TryParseExact(
					text,
				   "dd.MM.yyyy H:mm:ss",
				   CultureInfo.InvariantCulture,
				   DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal,
				   out value))
			return true;

		if (DateTime.TryParseExact(
					text,
					"dd.MM.yyyy H:mm:ss.fff",
					CultureInfo.InvariantCulture,
					DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal,
					out value))
			return true;

		return false;
	}
	#endregion Статические

	#region IRequestProcessor

	string IRequestProcessor.RequestName
	{
		get { return "httpRequest"; }
	}

	/// <summary>
	/// Lets the host inject a logger; if none is set, the public Logger property creates one on
	/// first use.
	/// </summary>
	IMcLogger IRequestProcessor.Logger3
	{
		get { return _logger; }
		set { _logger = value; }
	}

	void IRequestProcessor.SetParameters(IUserContext parameters)
	{
		ApplyParameters(parameters);
	}

	#endregion IRequestProcessor

	/// <summary>
	/// устанавливает антифлудер
	/// </summary>
	/// <param name="antiFlooder">антифлудер</param>
	public void SetAntiFlooder(AntiFlooder antiFlooder)
	{
		FloodProtection = antiFlooder;
	}

	protected byte[] BuildOkPart()
	{
		return BuildHtmlPart("OK");
	}

	/// <summary>
	/// формирует часть ответа с html страницей,
	/// содержащей сообщение.
	/// </summary>
	/// <param name="message">сообщение</param>
	protected byte[] BuildHtmlPart(string message)
	{
		// AutoFlush makes sure the text is in the stream before ToArray. The bytes include the
		// UTF-8 byte order mark that StreamWriter writes at the start of the stream, and the
		// newline from WriteLine.
		byte[] body;
		using (MemoryStream stream = new MemoryStream())
		{
			using (var writer = new StreamWriter(stream, Encoding.UTF8) { AutoFlush = true })
			{
				writer.WriteLine(BuildHtmlPage(message));
				body = stream.ToArray();
			}
		}

		// The length is taken from the encoded body bytes, so Content-Length counts the BOM and
		// the newline too.
		byte[] header = BuildPartHeader("text/html", body.Length, DateTime.UtcNow);
		// The header is copied first and the body right after it, giving one ready-to-write part.
		byte[] result = new byte[header.Length + body.Length];

		Buffer.BlockCopy(header, 0, result, 0, header.Length);
		Buffer.BlockCopy(body, 0, result, header.Length, body.Length);
		return result;
	}

	/// <summary>
	/// This overload always sends status 200, whatever the message says.
	/// </summary>
	[Obsolete("Использовать метод с HttpStatusCode для явного задания статуса в заголовке http ответа")]
	protected void SendMessage(string message)
	{
		HttpResponseWriter.WriteText(
			HttpResponse, HttpStatusCode.OK, message);
	}

	/// <summary>
	/// в ответ добавляет код статуса и текст сообщения.
	/// </summary>
	/// <param name="statusCode">Код статуса</param>
	/// <param name="message">Сообщение</param>
	protected void SendMessage(HttpStatusCode statusCode, string message)
	{
		var resp = HttpResponse;

		HttpResponseWriter.WriteText(resp, statusCode, message);
	}

	/// <summary>
	/// при не удачном разборе запроса пользователя вызывать этот метод
	/// </summary>
	protected void SendWithContentType(HttpStatusCode statusCode, string content, string contentType)
	{
		HttpResponseWriter.WriteWithContentType(
			HttpResponse, statusCode, content, contentType);
	}

	protected void SendSilverlightRedirect()
	{
		var page = HttpHelper.GetSilverlightRedirectPage();
		HttpResponseWriter.WriteHtml(HttpResponse,
			HttpStatusCode.OK, page);
	}

	protected void SendDefaultResponse()
	{
		HttpResponseWriter.WriteHtml(HttpResponse,
			HttpStatusCode.OK, DefaultResponseText);
	}

	protected void SendJavaScript(HttpStatusCode statusCode, string script)
	{
		HttpResponseWriter.WriteJavaScript(
			HttpResponse, statusCode, script);
	}

	protected Cookie GetRelayStateCookie()
	{
		return HttpRequest.Cookies["RelayState"];
	}

	/// <summary>
	/// В заголовок ответа добавляет все возможные смыслы, заставляющие клиента не кешировать ответ
	/// </summary>
	protected void DisableCaching()
	{
		HttpResponse.AddHeader("Cache-Control", "no-cache,no-store,max-age=0,must-revalidate");
		HttpResponse.AddHeader("Pragma", "no-cache");
		HttpResponse.AddHeader("Expires", "Sat, 26 Jul 1997 05:00:00 GMT");
	}

	/// <summary>
	/// для прошедших антифлуд-фильтр авторизаций, но с неверным паролем,
	/// вычислить ip и увеличить для него причину блокировки
	/// </summary>
	protected void RegisterFailedLogin()
	{
		// The method does nothing when no anti-flooder was set with SetAntiFlooder.
		var af = FloodProtection;

		if (af == null)
			return;

		// The null-conditional check skips recording when the request or its remote endpoint is
		// missing. Entries are keyed by IP address, and the reason includes the runtime type name,
		// so each subclass reports its own name.
		if (HttpRequest?.RemoteEndPoint != null)
			af.WriteSetting(
				HttpRequest.RemoteEndPoint.Address.ToString(),
				$"Raw {GetType().Name} : CheckAntiFloodWhenIncorrectLoginOrPassword");
	}

	/// <summary>
	/// вызывается если запрос не требует авторизации
	/// </summary>
	public virtual void HandleRequest()
	{
		// By default every request counts as a failed login and gets ForbiddenMessage with status
		// 200; ForbiddenMessage stays null unless a subclass sets it.
		RegisterFailedLogin();
		SendMessage(ForbiddenMessage);
	}

	/// <summary>
	/// An empty hook that subclasses may override.
	/// </summary>
	public virtual void HandleIds(IEnumerable<Guid> ids)
	{

	}
	#endregion Методы

	#region Дополнительная поддержка функций MsLogger

	public IMcLogger Logger
	{
		// The logger is created lazily on first access and then reused.
		get { return _logger ?? (_logger = LogHost.GetLogger2("RawRequestProcessor")); }
	}

	public string GetFormattedLogStr(string info)
	{
		return info;
	}

	#endregion Дополнительная поддержка функций MsLogger


	#region Доступ по параметрам

	protected bool TryGetDateParameter(string name, out DateTime value)
	{
		// Gives the out value a defined result before any early return.
		value = DateTime.MinValue;

		if (!QueryParameters.ContainsKey(name))
		{
			// The 400 response is already written here, so a caller that gets false should only
			// return.
			SendMessage(HttpStatusCode.BadRequest, $"Parameter \"{name}\" should be determined in URL query");
			return false;
		}

		if (TryParseDateTime(QueryParameters[name], out value))
			return true;

		SendMessage(HttpStatusCode.BadRequest, $"Parsing \"{name}\" parameter has failed");

		return false;
	}

	/// <summary>
	/// A missing key and a failed conversion both yield defaultValue; for example,
	/// GetParameter&lt;int&gt;("count", 10) with the text "abc" returns 10, because the converter
	/// throws and the catch takes any exception.
	/// </summary>
	protected T GetParameter<T>(string name, T defaultValue)
	{
		if (!QueryParameters.ContainsKey(name))
			return defaultValue;

		T value;
		string text = QueryParameters[name];
		TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));

		try
		{
			value = (T)converter.ConvertFromString(text);
		}
		catch
		{
			value = defaultValue;
		}

		return value;
	}

	#endregion Доступ по параметрам

	#region IDisposable

	/// <summary>
	/// Holds no resources, so disposing does nothing.
	/// </summary>
	void global::System.IDisposable.Dispose()
	{

	}

	/// <summary>
	/// The connection descriptor is ignored; the request data comes from what SetParameters stored.
	/// </summary>
	void IRequestProcessor.ProcessRequest(IConnectionDescriptor request)
	{
		this.HandleRequest();
	}

	/// <summary>
	/// Always returns null without inspecting the descriptor.
	/// </summary>
	Exception IRequestProcessor.ValidateRequest(IConnectionDescriptor request)
	{
		return null;
	}

	#endregion IDisposable
}
