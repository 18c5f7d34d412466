/*
 * Opens connections to a server for one request at a time and reads its response objects, raw
 * bytes or command results. The constructor fills in missing server URLs from the request's
 * channel, may reroute the request through a proxy server registered in a shared static table, and
 * then opens a session through the static dispatcher. ReceiveNext pulls each response part and
 * disposes the connection when a read fails or yields null. Close sends a closing request only for
 * multi-object requests still open. The static helpers wrap construction and disposal for
 * single-object reads, fire-and-forget commands and plain XML POSTs.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using Gardalor;
using Gardalor.Config;
using Gardalor.Config.ConfigProviding;
using Gardalor.ConfigProviding;
using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Gardalor.Network;
using Localization;
using Strings = Localization.Strings;

/// <summary>
/// Установка соединения с сервером
/// </summary>  
public class ServerConnection : IDisposable {
    public const int ShortTimeoutMs = 2500;
    public const int LongTimeoutMs = 30000;

    /// <summary>
    /// Резолвер сервера по каналу.
    /// </summary>
    public static IServerForChannelResolver ServerForChannelResolver;

    /// <summary>
    /// Проксировать запросы через сервер, зарегистрированный для сервера назначения
    /// </summary>
    public static bool ProxyRedirectEnabled {
        get { return proxyRedirectEnabled; }
        set { proxyRedirectEnabled = value; }
    }
    private static bool proxyRedirectEnabled;

    public static string SessionToken;
    public static string UserLogin;
    /// <summary>
    /// Версия сервера
    /// </summary>
    public static string ServerVersion;

    /// <summary>
    /// Признак ошибки десериализации последнего ответа сервера
    /// </summary>
    public bool HasSerializationError;

    /// <summary>
    /// Shared by all connections and threads: filled by RegisterServerUrls and read by
    /// ApplyProxyRedirect to decide whether a destination server is reached through another server.
    /// </summary>
    private static readonly ConcurrentDictionary<Guid, ServerUrls> serverUrlsByServerId = new ConcurrentDictionary<Guid, ServerUrls>();
    private readonly IPayloadReader payloadReader;
    private ServerRequest currentRequest;
    private bool disposed;
    /// <summary>
    /// Set only for MultipleObjectsRequest. Cleared when a read returns null or fails, so that
    /// Close sends no ClosingQueryRequest for a query that already ended.
    /// </summary>
    private bool closeQueryRequired;
    
    public static readonly FloodLimiter logger = new FloodLimiter("ServerConnection", 30 /*sec*/* 1000, false);

    public static IRequestSessionService dispatcher = new SimpleConnectionFactory();

    public ServerConnection(ServerRequest request) {
        try {
            // URL resolution must run before the proxy step, which reads
            // request.ServerUrls.DestinationServerId. ResolveServerUrls throws if no URLs can be
            // found, so the proxy step never sees empty URLs.
            ResolveServerUrls(request);
            ApplyProxyRedirect(request);
            currentRequest = request;

            AuthenticationMode mode = SessionContext.AuthenticationMode;

            payloadReader = dispatcher.OpenSession(request, mode);

            // Multi-object queries keep server-side state until a closing request with the same Id
            // is sent from Close.
            if (request is MultipleObjectsRequest) {
                closeQueryRequired = true;
            }          
        }
        catch (ServerRequestDeserializationException) {
            OnConnectionFailed();
            throw;
        }
        catch (ServerRequestProcessorNotFoundException) {
            OnConnectionFailed();
            throw;
        }
        catch (CloudRequestException) {
            throw;
        }
        catch (ServerHttpConnectionsDeniedException ex) {
            // The denied-HTTP error is replaced by a client exception that carries the SSL port
            // reported by the server.
            throw new HttpDeniedServerConnectionException(ex.SslPort);
        }
        catch (ServerRequestException) {
            throw;
        }
        catch (ServerConnectionException) {
            throw;
        }
        catch (ThreadAbortException) {
            throw;
        }
        catch (ConfigStorageException) {
            throw;
        }
        catch (Exception ex) {
            // Any other failure with an AuthenticationException anywhere in its chain becomes an
            // SslServerConnectionException. Everything else is wrapped in a generic
            // ServerConnectionException with the localized message.
            if (ExceptionExtensions.ContainsException(ex, typeof(AuthenticationException))) {
                throw new SslServerConnectionException(ex.Message, ex);
            }
            throw new ServerConnectionException(Strings.ClientLib.ServerConnectionError, ex);
        }
    }

    /// <summary>
    /// Оповещает о сбое соединения с сервером.
    /// </summary>
    private void OnConnectionFailed() {
        ConnectionFailed?.Invoke(this, new EventArgs());
    }
    public static event EventHandler ConnectionFailed;

    public static Guid DefaultServerId {
        get { return defaultServerId; }
        set { defaultServerId = value; }
    }
    private static Guid defaultServerId = Guid.Empty;

    public static Guid DefaultChannelId {
        get { return defaultChannelId; }
        set { defaultChannelId = value; }
    }
    private static Guid defaultChannelId = Guid.Empty;
    
    /// <summary>
    /// The finalizer only calls Close, which sends the closing request if needed and releases the
    /// reader. Errors are logged because an exception must not escape the finalizer.
    /// </summary>
    ~ServerConnection() {
        try {
            if (!disposed) {
                Close();
            }
        }
        catch (Exception ex) {
            logger.LogException("~ServerConnection", ex, "Произошла ошибка в деструкторе", true);
        }
    }

    public ServerRequest Request {
        get { return currentRequest; }
        set { currentRequest = value; }
    }

    public bool UseBlockingMode {
        get { return payloadReader.UseBlockingMode; }
        set { payloadReader.UseBlockingMode = value; }
    }

    public string SessionTokenValue {
        get { return payloadReader.SessionTokenValue; }
        set { payloadReader.SessionTokenValue = value; }
    }

    public string ClientCertificateHash {
        get { return payloadReader.ClientCertificateHash; }
        set { payloadReader.ClientCertificateHash = value; }
    }

    public string ClientLogin {
        get { return payloadReader.ClientLogin; }
        set { payloadReader.ClientLogin = value; }
    }

    /// <summary>
    /// Получение объекта с сервера
    /// </summary>
    public static object ReceiveObject(ServerRequest request) {
        try {
            // The using block disposes the connection after the first object is read, so only one
            // response part is taken from a multi-object request.
            using (ServerConnection connection = new ServerConnection(request)) {
                return connection.GetNextObject();
            }
        }
        catch (Exception ex) {
            logger.LogWarning("ReceiveObject", string.Format("Неудачная попытка загрузить с сервера объект.\n {0}", ex), false);
            throw;
        }
    }

    /// <summary>
    /// Получение объекта с сервера; при ошибке возвращает null
    /// </summary>
    public static object TryReceiveObject(ServerRequest request) {
        try {
            return ReceiveObject(request);
        } catch (Exception) {
            return null;
        }
    }

    /// <summary>
    /// Выполнение команды на сервере.
    /// </summary>
    public static Exception ExecuteServerCommand(CommandRequest command) {
        try {
            // Creating the connection sends the command and disposing it closes the session.
            // Failures are returned as an exception instead of thrown, and null means success.
            using (new ServerConnection(command)) {}
            return null;
        }
        catch (Exception ex) {
            logger.LogWarning("ExecuteServerCommand", string.Format("Неудачная попытка выполнить команду {0} на сервере.\n{1}", command.GetType().Name, ex), false);
            return ex;
        }
    }

    /// <summary>
    /// Регистрация адресов сервера для указанного идентификатора.
    /// </summary>
    public static void RegisterServerUrls(ServerUrls urls, Guid serverId) {
        serverUrlsByServerId[serverId] = urls;
    }

    public static ServerUrls GetServerUrls(Guid serverId) {
        // The indexer throws KeyNotFoundException for an id that was never registered, unlike the
        // TryGetValue lookup used for proxying.
        return serverUrlsByServerId[serverId];
    }

    private static void ExecuteServerCommandCallback(object state) {
        ExecuteServerCommand((CommandRequest)state);
    }

    /// <summary>
    /// Выполнение команды на сервере в отдельном потоке.
    /// </summary>
    public static void QueueCommand(CommandRequest command) {
        // Fire-and-forget: the exception returned by ExecuteServerCommand is discarded on the pool
        // thread, so failures only appear in the log.
        ThreadPool.QueueUserWorkItem(ExecuteServerCommandCallback, command);
    }

    /// <summary>
    /// For example, true yields 2500 ms and false yields 30000 ms.
    /// </summary>
    public static int GetTimeoutMs(bool useShortTimeout) {
        if (useShortTimeout) {
            return ShortTimeoutMs;
        }
        return LongTimeoutMs;
    }

    /// <summary>
    /// Получает следующий объект ответа сервера.
    /// </summary>
    public object GetNextObject() {
        return ReceiveNext();
    }

    /// <summary>
    /// Получает ответ в виде массива байт.
    /// Используется для получения файлов, минуя сериализацию.
    /// </summary>
    public byte[] GetNextRawData() {
        // ReceiveNext returns null on failure and the cast keeps it null, so callers must check
        // for null as well as for an empty array.
        return (byte[])ReceiveNext(false);
    }

    /// <summary>
    /// Получение следующей части ответа сервера.
    /// </summary>
    private object ReceiveNext(bool deserialize = true) {
        string operationName = deserialize ? "GetNextObject" : "GetNextRawData";
        try {
            // Reset on every read, so the flag describes only the latest part.
            HasSerializationError = false;
            object result;
            if (deserialize) {
                result = payloadReader.GetPayload();
            } else {
                result = payloadReader.GetPayloadBytes();
            }
            // A null payload is treated as the end of the response or an error, and the connection
            // is disposed without sending a closing query.
            if (result == null) {
                logger.LogWarning(operationName, "Нулевой объект, ошибка при получении следующего объекта с сервера.", false);
                closeQueryRequired = false;
                Dispose();
            }
            return result;
        }
        catch (ThreadAbortException)
        {
            if (!disposed)
            {
                logger.LogWarning(operationName, "Прерван поток", true);
                Dispose();
            }
        }
        catch (SerializationException ex) {
            // Unlike the other cases, a serialization error leaves the connection open and only
            // sets the flag; ConnectionFailed is raised when IsConnectionFailure says so.
            HasSerializationError = true;
            logger.LogError(operationName, ex, "Ошибка сериализатора", false);
            if (IsConnectionFailure(ex)) {
                OnConnectionFailed();
            }
        }
        catch (Exception ex) {
            // The disposed check avoids logging and disposing twice when a read fails on a
            // connection already closed.
            if (!disposed) {
                if (ex is IOException)
                {
                    logger.LogWarning(operationName, "IOException. Ошибка при получении следующего объекта с сервера.", false);
                }
                else {
                    logger.LogError(operationName, ex, "Ошибка при получении следующего объекта с сервера.", false);    
                }
                closeQueryRequired = false;
                Dispose();
            }
        }
        return null;
    }

    /// <summary>
    /// Отправить на сервер xml-запрос методом POST
    /// </summary>
    /// <param name="serverUrl">Адрес веб-сервера</param>
    /// <param name="xmlRequest">Xml-запрос</param>
    /// <returns>Ответ сервера</returns>
    public static string SendXmlRequest(string serverUrl, string xmlRequest) {
        try {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(serverUrl);
            // The body is sent unchunked with the system proxy disabled, and both connect and
            // read/write waits are capped at 15 seconds.
            request.SendChunked = false;
            request.Method = "POST";
            request.Proxy = null;
            request.ReadWriteTimeout = 15000; // 15 секунд
            request.Timeout = 15000; // 15 секунд
            using (StreamWriter writer = new StreamWriter(request.GetRequestStream(), Encoding.UTF8)) {
                writer.Write(xmlRequest);
                writer.Close();
            }
            HttpWebResponse resp = (HttpWebResponse)request.GetResponse();
            using (StreamReader reader3 = new StreamReader(resp.GetResponseStream(), Encoding.UTF8)) {
                return reader3.ReadToEnd();
            }
        }
        catch (Exception ex) {
            // Every failure, including timeouts, is rethrown with the URL and full XML text in the
            // message and the original as inner exception.
            throw new Exception("Не удалось выполнить xml запрос к серверу: " + serverUrl + "\r\nXML запрос: " + xmlRequest, ex);
        }
    }

    private bool IsConnectionFailure(SerializationException ex) {
        // When ServerVersion equals this exact string, no serialization error counts as a
        // connection failure. Otherwise an error counts as one only if its message does not
        // contain "BinaryHeader", compared without regard to case.
        if (string.Compare(ServerVersion, "3.5.34", StringComparison.InvariantCultureIgnoreCase) == 0) {
            return false;
        }
        return ex.Message.IndexOf("BinaryHeader", StringComparison.InvariantCultureIgnoreCase) == -1;
    }

    public void Dispose() {
        // Close sets disposed first, so repeated Dispose calls do nothing. Suppressing
        // finalization stops the finalizer from running Close again.
        if (!disposed) {
            Close();
            payloadReader.Dispose();
            GC.SuppressFinalize(this);
        }
    }

    private void Close() {
        // Set before any network call, so a failing closing request cannot cause Close to run
        // again from Dispose or the finalizer.
        disposed = true;

        if (closeQueryRequired) {
            closeQueryRequired = false;
            try {
                // The current session user's credentials are preferred, and the request's own
                // AuthInfo is used only when no user is set.
                var authInfo = SessionContext.CurrentUser != null ? SessionContext.CurrentUser.GetAuthInfo() : currentRequest.AuthInfo;
                // The closing request reuses the query's URLs and Id and the same blocking mode as
                // this connection.
                ExecuteServerCommand(new ClosingQueryRequest(currentRequest.ServerUrls, currentRequest.Id, authInfo) { UseBlockingMode = UseBlockingMode });
            }
            catch (Exception ex) {
                logger.LogError("ClosingQueryRequest", ex, "Ошибка при посыле запроса на отключение.", true);
            }
        }
        try {
            // Release errors are logged and not thrown, so Dispose still goes on to dispose the
            // reader.
            payloadReader?.Release();
        }
        catch (Exception ex) {
            logger.LogException("ClosingRequest", ex, "Ошибка при закрытии соединения с сервером.", true);
        }
    }

    private void ResolveServerUrls(ServerRequest request) {
        // URLs already on the request are kept as they are, and the channel lookup is tried only
        // when they are null or empty.
        if (!ServerUrlsExtensions.IsUrlsNullOrEmpty(request.ServerUrls)) {
            return;
        }

        if (request.ChannelId != Guid.Empty && ServerForChannelResolver != null) {
            SecServer server = ServerForChannelResolver.FindServerByChannel(request.ChannelId);
            if (server != null) {
                NetworkProtocol protocol = SessionContext.GetNetworkProtocol();
                // URLs are chosen for the network protocol of the current session.
                request.ServerUrls = server.GetServerUrls(protocol);
            }
        }

        if (ServerUrlsExtensions.IsUrlsNullOrEmpty(request.ServerUrls)) {
            throw new Exception("Некорректный запрос. Невозможно определить адрес сервера: " + request.GetType().Name);
        }
    }

    private void ApplyProxyRedirect(ServerRequest request) {
        // Example: if the request targets server D and the URLs registered under D name server P,
        // the request is sent to P's URLs with IsProxy set, ProxyServerId = P and the original
        // URLs kept in ProxyRedirectUrls.
        if (!ProxyRedirectEnabled) {
            return;
        }

        Guid destinationServerId = request.ServerUrls.DestinationServerId;

        if (destinationServerId == Guid.Empty) {
            return;
        }

        // When no URLs were registered for the destination, the request goes direct.
        ServerUrls proxyServerUrls;
        if (!serverUrlsByServerId.TryGetValue(destinationServerId, out proxyServerUrls)) {
            return;
        }
        // If the registered URLs point back to the same destination, no redirect is needed and the
        // request goes direct.
        if (destinationServerId == proxyServerUrls.DestinationServerId) {
            return;
        }

        request.IsProxy = true;
        request.ProxyServerId = proxyServerUrls.DestinationServerId;
        request.ProxyRedirectUrls = request.ServerUrls;
        request.ServerUrls = proxyServerUrls;
    }
}
