/*
 * Wraps one HTTP POST exchange with a server. The constructor resolves the target URL, either from
 * the request or by channel lookup, and may reroute it through a local proxy. It then writes the
 * serialized request and reads the first response message, throwing unless that message is
 * ServerResponseOk. Execute reads each following message from the same response stream. Disposal
 * aborts the web request, first sending a ClosingQueryRequest when the request was a
 * MultipleObjectsRequest. Static helpers run one-shot info requests and commands, and static state
 * holds the last server version headers and the optional monitor and computer ids.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Threading;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Gardalor.Config;
using Gardalor.Config.ConfigProviding;
using Gardalor.ConfigProviding;


/// <summary> соединение с сервером </summary>
public class ServerConnection2 : IDisposable
{
	private ServerRequest _serverRequest;

	/// <summary> запрос с сервера </summary>
	private readonly HttpWebRequest _serverWebRequest;

	/// <summary>
	/// Таймаут для дозагрузки изображения кадра в случае одного буферного кадра в наличии.
	/// </summary>
	public const int DefaultFastReservingConnectionTimeoutMs = 2500;

	/// <summary>
	/// Стандартный таймаут, выставляемый когда дозагружать особо не нужно.
	/// </summary>
	public const int LongConnectionTimeoutMs = 30000;

	/// <summary> объект чтения ответа сервера </summary>
	private readonly MessageReader _serverResponse;

	/// <summary>тип продукта сервера</summary>
	public string ServerProductType;

	/// <summary>версия протокола сервера</summary>
	public string ServerProtocolVersion;

	/// <summary>версия сервера</summary>
	public string ServerVersion;

	/// <summary>
	/// Shared by all instances and overwritten by each connection that gets an HTTP response:
	/// either copied from its headers or reset to null when those headers are missing.
	/// </summary>
	public static string LastServerProtocolVersion;
	public static string LastServerProductType;
	public static string LastServerVersion;
	/// <summary> Признак ошибки десериализации при получении последнего объекта </summary>
	public bool SerializationFailed;

	/// <summary>
	/// Passed as UseBlockingMode to the ClosingQueryRequest built in InnerDispose.
	/// </summary>
	private bool _needBlockingClosingQueryRequest;

	private bool _isDisposed;

	/// <summary> признак получения списковых объектов </summary>
	private bool _sourceListObjects;


	/// <summary>
	/// Used only when a request has no ServerUrl. When it is null, such requests fail in
	/// ResolveServerUrlIfNeeded.
	/// </summary>
	private static IServerForChannelResolver _serverForChannelResolver;
	/// <summary>
	/// Устанавливает разрешитель сервера для канала
	/// </summary>
	/// <param name="serverForChannelResolver"></param>
	public static void SetServerForChannelResolver(IServerForChannelResolver serverForChannelResolver)
	{
		_serverForChannelResolver = serverForChannelResolver;
	}

	/// <summary> отправка запроса на сервер </summary>
	public static object SendInfoRequest(ServerRequest serverRequest)
	{
		try
		{
			// Only the first object after the OK message is read. The using block then disposes
			// the connection, which also sends the closing query for list requests.
			using (var serverConnection = new ServerConnection2(serverRequest))
			{
				return serverConnection.Execute();
			}
		}
		catch (Exception e)
		{
			_log.Error("ReceiveObject", String.Format("Неудачная попытка загрузить с сервера объект.\n {0}", e), false);
			throw;
		}
	}


	/// <summary> отправка запроса на сервер (осторожно этот фукнция может возвращать управление при превышении таймаута) </summary>
	public static object SendServerRequestSafe(ServerRequest serverRequest)
	{
		try
		{
			// Any failure becomes null, so a null result can mean either an error or a null object
			// from the server.
			return SendInfoRequest(serverRequest);
		}
		catch (Exception)
		{
			return null;
		}
	}

	/// <summary>
	/// Выполнение команды для сервера.
	/// </summary>
	/// <param name="commandRequest"></param>
	/// <returns></returns>
	public static Exception ExecuteServerCommand(CommandRequest commandRequest)
	{
		// The constructor performs the whole exchange, sending the command and checking for
		// ServerResponseOk, so the empty using block only disposes. Failures are logged and
		// returned rather than thrown; null means success.
		try
		{
			// ReSharper disable once UnusedVariable
			using (var serverConnection = new ServerConnection2(commandRequest))
			{
			}
			return null;
		}
		catch (Exception e)
		{
			_log.Error("ExecuteServerCommand", String.Format("Неудачная попытка выполнить команду {0} на сервере.\n{1}", commandRequest.GetType().Name, e), false);
			return e;
		}
	}

	/// <summary>
	/// Выполнение команды для сервера параллельным потоком (пул потоков).
	/// </summary>
	/// <param name="commandRequest"></param>
	/// <returns></returns>
	public static void ExecuteServerCommandAsync(CommandRequest commandRequest)
	{
		// The exception returned by ExecuteServerCommand is discarded, so callers of this method
		// learn nothing about failures.
		ThreadPool.QueueUserWorkItem(s => ExecuteServerCommand((CommandRequest)s), commandRequest);
	}

	/// <summary> осуществление комунникации с сервером c закрытыми каналами (с протоколом HTTPS) </summary>
	public static string PostToUrlSSL(string URL, string xmlForm)
	{
		try
		{
			var webRequest = (HttpWebRequest)WebRequest.Create(URL);
			webRequest.SendChunked = false;
			webRequest.Method = "POST";
			webRequest.Proxy = null;
			// Both read/write and connection timeouts are 15000 ms. Any failure is rethrown
			// wrapped with the URL and the XML body.
			webRequest.ReadWriteTimeout = (15 * (1000));
			webRequest.Timeout = (15 * (1000));
			using (var sw = new StreamWriter(webRequest.GetRequestStream(), System.Text.Encoding.UTF8))
			{
				sw.Write(xmlForm);
			}
			using (var sr = new StreamReader(((HttpWebResponse)webRequest.GetResponse()).GetResponseStream(), System.Text.Encoding.UTF8))
			{
				return sr.ReadToEnd();
			}
		}
		catch (Exception e)
		{
			throw new Exception("Не удалось выполнить xml запрос к серверу: " + URL + "\r\nXML запрос: " + xmlForm, e);
		}
	}

	/// <summary>
	/// For example, true gives 2500 and false gives 30000.
	/// </summary>
	public static int GetFastReserving(bool fastReserving)
	{
		if (fastReserving)
		{
			return DefaultFastReservingConnectionTimeoutMs;
		}
		else
		{
			return LongConnectionTimeoutMs;
		}
	}

	/// <summary> запрос, переданный серверу </summary>
	public ServerRequest Request
	{
		get { return _serverRequest; }
		set { _serverRequest = value; }
	}

	/// <summary> признак блокирующего режима для запроса на закрытие </summary>
	public bool NeedBlockingClosingQueryRequest
	{
		get { return _needBlockingClosingQueryRequest; }
		set { _needBlockingClosingQueryRequest = value; }
	}

	public static Guid MonitorId
	{
		get { return _monitorId; }
		set { _monitorId = value; }
	}

	public static Guid ComputerId
	{
		get { return _computerId; }
		set { _computerId = value; }
	}

	/// <summary>
	/// Создание соединения к cерверу.
	/// </summary>
	/// <param name="serverRequest"></param>
	public ServerConnection2(ServerRequest serverRequest)
	{
		try
		{
			// The URL must be resolved before the proxy step, because that step moves ServerUrl
			// into ProxyRedirectUrl.
			ResolveServerUrlIfNeeded(serverRequest);
			StartProxyIfNeeded(serverRequest);
			_serverRequest = serverRequest;

			// таймаут запроса
			int tmOutMs = _serverRequest.TimeoutMs;
			// создание запроса с заданным адресом
			_serverWebRequest = (HttpWebRequest)WebRequest.Create(serverRequest.ServerUrl);
			_serverWebRequest.SendChunked = false;
			_serverWebRequest.KeepAlive = false;
			_serverWebRequest.Method = "POST";
			_serverWebRequest.UserAgent = "GardalorCALLEVEL/1.0";
			_serverWebRequest.Headers.Add("RequestId", serverRequest.Id.ToString());
			var clientInfo = ProductTypeRegistry.Current;
			_serverWebRequest.Headers.Add(HttpHelper.ProtocolVersionHeader, clientInfo.Description);
			_serverWebRequest.Headers.Add(HttpHelper.VersionHeader, clientInfo.Version);
			_serverWebRequest.Headers.Add(HttpHelper.ProductTypeHeader, clientInfo.Name);
			var monitorId = MonitorId;
			if (monitorId != Guid.Empty)
			{
				_serverWebRequest.Headers.Add("MonitorId", monitorId.ToString());
			}
			var computerId = ComputerId;
			if (computerId != Guid.Empty)
			{
				_serverWebRequest.Headers.Add("ComputerId", computerId.ToString());
			}

			_serverWebRequest.Proxy = null;
			_serverWebRequest.ServicePoint.UseNagleAlgorithm = false;
			// A TimeoutMs of zero or below falls back to 60000 ms for both the read/write and the
			// connection timeout.
			if (tmOutMs > 0)
			{
				_serverWebRequest.ReadWriteTimeout = tmOutMs;
				// таймаут соединения
				_serverWebRequest.Timeout = tmOutMs;
			}
			else
			{
				_serverWebRequest.ReadWriteTimeout = 60000;
				_serverWebRequest.Timeout = 60000;
			}

			// Настраиваем HTTP Post
			var frameSerializer = new RealTimeFrameSerializer();
			var bufferTransform = new IdentityBufferTransform();
			// Disposing the writer closes the request stream, which has to happen before
			// GetResponse for the request body to be complete.
			using (var requestStream = new MessageWriter(_serverWebRequest.GetRequestStream(), frameSerializer, bufferTransform))
			{
				requestStream.WriteMessage(serverRequest);
			}

			// HTTP ответ сервера ...
			var response = (HttpWebResponse)_serverWebRequest.GetResponse();

			// Both the protocol version header and the version header must be non-empty. The
			// product type header is copied even if it is absent.
			if (response.Headers != null && !string.IsNullOrEmpty(response.Headers[HttpHelper.ProtocolVersionHeader])
				&& !string.IsNullOrEmpty(response.Headers[HttpHelper.VersionHeader]))
			{
				ServerVersion = response.Headers[HttpHelper.VersionHeader];
				ServerProtocolVersion = response.Headers[HttpHelper.ProtocolVersionHeader];
				ServerProductType = response.Headers[HttpHelper.ProductTypeHeader];

				LastServerVersion = ServerVersion;
				LastServerProtocolVersion = ServerProtocolVersion;
				LastServerProductType = ServerProductType;
			}
			else
			{
				LastServerVersion = null;
				LastServerProtocolVersion = null;
				LastServerProductType = null;
			}

			try
			{
				var sr = response.GetResponseStream();
				// объект по загрузке данных из потока
				_serverResponse = new MessageReader(sr, frameSerializer, bufferTransform);

				var responseObj = _serverResponse.ReadMessage();
				// Any reply other than ServerResponseOk throws. A ServerResponseError with a null
				// Exception, or any other object, becomes a ServerConnectionException with a
				// generic message.
				if (!(responseObj is ServerResponseOk))
				{
					Exception serverException = null;
					var errorResponse = responseObj as ServerResponseError;
					if (errorResponse != null)
					{
						serverException = errorResponse.Exception;
					}
					if (serverException == null)
					{
						serverException = new ServerConnectionException(Localization.Strings.ClientLib.UnknownErrorWhileReadingData);
					}
					throw serverException;
				}
			}
			catch
			{
				// The response is closed before rethrowing. _sourceListObjects is set only after
				// an OK reply, so a failed constructor never leads to a closing query.
				response.Close();
				throw;
			}
			// это списковые объекты
			_sourceListObjects = serverRequest is MultipleObjectsRequest;
		}

		catch (ServerRequestDeserializationException)
		{
			ConnectionFailed();
			throw;
		}
		catch (ServerRequestProcessorNotFoundException)
		{
			ConnectionFailed();
			throw;
		}
		catch (CloudRequestException)
		{
			throw;
		}
		catch (ServerRequestException)
		{
			throw;
		}
		catch (ServerConnectionException)
		{
			throw;
		}
		catch (ThreadAbortException)
		{
			throw;
		}
		catch (ConfigStorageException)
		{
			throw;
		}
		catch (Exception e)
		{
			// Exception types not caught above are wrapped in ServerConnectionException. The
			// listed types pass through unchanged, and only the first two raise ConnectionIsFailed
			// first.
			throw new ServerConnectionException(Localization.Strings.ClientLib.ServerConnectionError, e);
		}
	}

	private void ResolveServerUrlIfNeeded(ServerRequest serverRequest)
	{
		// A URL already in the request wins. The lookup runs only for a non-empty channel id with
		// a resolver set. If the URL is still empty, a plain Exception is thrown, which the
		// constructor wraps.
		if (!string.IsNullOrEmpty(serverRequest.ServerUrl))
		{
			return;
		}

		if (serverRequest.ChannelId != Guid.Empty && _serverForChannelResolver != null)
		{
			var server = _serverForChannelResolver.FindServerByChannel(serverRequest.ChannelId);
			if (server != null)
			{
				serverRequest.ServerUrl = HttpHelper.BuildUrl(server.Ip, server.Port);
			}
		}
		if (string.IsNullOrEmpty(serverRequest.ServerUrl))
		{
			throw new Exception("Некорректный запрос. Невозможно определить адрес сервера: " + serverRequest.GetType().Name);
		}
	}

	/// <summary>
	/// В случае необходимости задействовать локальный прокси для доступа к серверу через него.
	/// </summary>
	/// <param name="serverRequest"></param>
	private void StartProxyIfNeeded(ServerRequest serverRequest)
	{
		// Rewrites only when IsShuttingDown is true and the URL is not already SessionKey, so a
		// request that has already been rerouted is not rerouted again.
		if (!HttpHelper.IsShuttingDown || serverRequest.ServerUrl == HttpHelper.SessionKey)
		{
			return;
		}

		serverRequest.IsProxy = true;
		serverRequest.ProxyServerId = HttpHelper.DefaultProxyServerId;
		serverRequest.ProxyRedirectUrl = serverRequest.ServerUrl;
		serverRequest.ServerUrl = HttpHelper.SessionKey;
	}

	~ServerConnection2()
	{
		try
		{
			// Exceptions are caught and logged because they would otherwise escape from the
			// finalizer thread.
			if (!_isDisposed)
			{
				InnerDispose();
			}
		}
		catch (Exception x)
		{
			_log.Alert("~ServerConnection", x, "Произошла ошибка в деструкторе", true);
		}
	}

	internal void Close()
	{
		Dispose();
	}

	private void ConnectionFailed()
	{
		// The handler is copied to a local variable so a concurrent unsubscribe between the null
		// check and the call cannot cause a null invocation.
		var ev = ConnectionIsFailed;
		if (ev != null)
		{
			ev(this, new EventArgs());
		}
	}

	/// <summary> создание сообщения-объекта,  get next смежного объекта (cуществует больше одного объекта) </summary>
	public object Execute()
	{
		try
		{
			SerializationFailed = false;
			// A null message ends the stream: the list flag is cleared so no closing query is
			// sent, and the connection is disposed. Every caught exception also ends in a null
			// return; SerializationFailed tells deserialization errors apart.
			var retObj = _serverResponse.ReadMessage();
			if (retObj == null)
			{
				_log.Error("GetNextObject", "Нулевой объект, ошибка при получении следующего объекта с сервера.", false);
				_sourceListObjects = false;
				Dispose();
			}
			return retObj;
		}
		catch (ThreadAbortException)
		{
			// В режиме dispose данное прерывание - есть ожидаемое
			if (!_isDisposed)
			{
				_log.Error("GetNextObject", "Прерван поток", true);
				Dispose();
			}
		}
		catch (SerializationException s)
		{
			SerializationFailed = true;
			_log.Error("GetNextObject", s, "Ошибка сериализатора", false);
			if (NeedRaiseConnectionFailedSerializationException(s))
			{
				ConnectionFailed();
			}
		}
		catch (Exception e)
		{
			if (!_isDisposed)
			{
				// для клиента соединение усе равно порушено ...
				if (e is IOException)
				{
					_log.Error("GetNextObject", "IOException. Ошибка при получении следующего объекта с сервера.", false);
				}
				else
				{
					_log.Error("GetNextObject", e, "Ошибка при получении следующего объекта с сервера.", false);
				}
				_sourceListObjects = false;
				Dispose();
			}
		}
		return null;
	}

	private bool NeedRaiseConnectionFailedSerializationException(SerializationException serex)
	{
		// No failure event is raised when the last server version equals the client version,
		// ignoring case. Otherwise the event is raised only when the message lacks "BinaryHeader".
		// For example, differing versions and no such text raise the event.
		if (string.Compare(LastServerVersion, ProductTypeRegistry.Current.Version, StringComparison.InvariantCultureIgnoreCase) == 0)
		{
			return false;
		}

		return serex.Message.IndexOf("BinaryHeader", StringComparison.InvariantCultureIgnoreCase) == -1;
	}

	/// <summary> закрытие диалогового соединения </summary>
	private void InnerDispose()
	{
		// The flag is set first, so a later Dispose or the finalizer skips the closing work.
		_isDisposed = true;

		if (_sourceListObjects)
		{
			_sourceListObjects = false;
			try
			{
				var currentUser = CurrentUserState.CurrentUser;
				// The current user's auth info is preferred, with the request's own auth info as
				// the fallback.
				var authInfo = currentUser != null ? currentUser.GetAuthInfo() : _serverRequest.AuthInfo;
				// формируем запрос на закрытие
				var cqr = new ClosingQueryRequest(_serverRequest.ServerUrls, _serverRequest.Id, authInfo) { UseBlockingMode = this.NeedBlockingClosingQueryRequest};
				// ExecuteServerCommand returns errors rather than throwing, so this catch mainly
				// covers building the closing request.
				ExecuteServerCommand(cqr);
			}
			catch (Exception e)
			{
				_log.Error("ClosingQueryRequest", e, "Ошибка при посыле запроса на отключение.", true);
			}
		}
		try
		{
			if (_serverWebRequest != null)
			{
				// Aborting the web request also ends any pending read on the response stream.
				_serverWebRequest.Abort();
			}
		}
		catch (Exception e)
		{
			_log.Alert("ClosingHttpWebRequest", e, "Ошибка при закрытии соединения с сервером.", true);
		}
	}

	/// <summary> отключение от сервера </summary>
	public void Dispose()
	{
		if (!_isDisposed)
		{
			InnerDispose();
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Событие об ошибке при установке соединения с сервером.
	/// </summary>
	public static event EventHandler ConnectionIsFailed;

	/// <summary>
	/// The logger is created with LongConnectionTimeoutMs, which is 30000.
	/// </summary>
	private static readonly AntiFloodPolicy _log = new AntiFloodPolicy("ServerConnection", LongConnectionTimeoutMs, false);
	private static Guid _monitorId = Guid.Empty;
	private static Guid _computerId = Guid.Empty;
}
