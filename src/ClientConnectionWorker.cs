/*
 * Serves one incoming client connection on its own background thread: Start launches
 * NetworkHandler, which passes the session's request and response to DoClientConnection and then
 * closes the response, marks the worker finished and raises WorkerShutdown. DoClientConnection
 * deserializes the request and may reject it for security, protocol version, licence or
 * configuration reasons. When the request needs it, it also authorizes the user. It then obtains a
 * processor from the factory, validates and runs the request, and disposes the processor. Callers
 * coordinate with the thread through RequestStop, IsStopRequested, IsFinished and JoinThread,
 * which share _workerLock. Each worker reports its progress to the static NetworkThreadsMonitor.
 */
using System;
using System.Net;
using System.Threading;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Util;
using static Localization.Strings;
using ServiceModel = Localization.Strings.ServerLib.ServerWorker;

public class ClientConnectionWorker : ILogFormatter
{
    /// <summary>
    /// Read under _workerLock. RequestStop sets it, and NetworkHandler clears it again when it
    /// finishes, so once the worker has ended it reads false even if a stop was requested.
    /// </summary>
    public bool IsStopRequested
    {
        get
        {
            lock (_workerLock)
                return _isStopRequested;
        }
    }

    /// <summary>
    /// Set to true only in NetworkHandler's finally block, after the response is closed and before
    /// WorkerShutdown is raised, so event handlers already see it set.
    /// </summary>
    public bool IsFinished
    {
        get
        {
            lock (_workerLock)
                return _isFinished;
        }
    }

    /// <summary>
    /// Runs NetworkHandler on the thread created in the constructor; a Thread can be started only
    /// once, so a second call throws ThreadStateException.
    /// </summary>
    public void Start()
    {
        _networkThread.Start();
    }

    /// <summary>
    /// Запрашивает остановку обработчика клиентского запроса
    /// </summary>
    public void RequestStop()
    {
        // Only sets a flag; request handling polls it through the CheckStopRequested delegate
        // given to ServerWorkCourse, so work stops only when that code checks it.
        lock (_workerLock)
            _isStopRequested = true;
    }

    public Guid Id
    {
        get { return _sessionId; }
    }

    /// <summary>
    /// Null until DoClientConnection has asked the factory for a processor; read under the same
    /// instance lock that is held when it is assigned.
    /// </summary>
    public IRequestProcessor2 CurrentProcessor
    {
        get
        {
            lock (this)
                return _requestProcessor;
        }
    }

    public ProxyRequestProcessor LoggedProcessor
    {
        get
        {
            lock (this)
                return _loggedProcessor;
        }
        // A null value is ignored, so assigning the result of a failed "as" cast leaves the
        // previous value in place.
        private set
        {
            if (value != null)
                _loggedProcessor = value;
        }
    }

    /// <summary>
    /// Passed to ServerWorkCourse as UserSessionIdentifier when the request is handled, so it takes
    /// effect only if set before the thread reaches DoClientConnection.
    /// </summary>
    public string AppServerInfo
    {
        get { return _appServerInfo; }
        set { _appServerInfo = value; }
    }

    /// <summary>
    /// Конструктор класса.
    /// </summary>
    /// <param name="id">
    /// Идентификатор созданного рабочего потока.
    /// </param>
    /// <param name="context">
    /// Сетевой контекст обработки входящего подключения.
    /// </param>
    /// <param name="requestProcessorsFactory">
    /// Используемая фабрика обработчиков клиентских запросов.
    /// </param>
    public ClientConnectionWorker(
        Guid id,
        ClientSession context,
        string serverName,
        IRequestProcessor requestProcessorsFactory,
        FloodGuard antiFlooder,
        IAuthorizator authorizator,
        SecuritySettings securitySettings,
        IQueryParameterMatcher externalProxyConnectionParametersChecker,
        IFeatureStatusService multiServerDisabledFeaturesInfoProvider
        )
    {
        // Only the factory is checked here; context is dereferenced a few lines below to name the
        // thread.
        if (requestProcessorsFactory == null)
            throw new ArgumentNullException("requestProcessorsFactory");
        _sessionId = id;

        _context = context;
        // A background thread does not keep the process alive at exit if the connection is still
        // being served.
        _networkThread = new Thread(NetworkHandler) { IsBackground = true };
        // The name carries the request object's hash code in hex, for example a hash of 255 gives
        // "Server Worker: FF".
        _networkThread.Name = string.Format("Server Worker: {0:X}", context.Request.GetHashCode());

        _logger = LogHost.GetLogger2(serverName);
        _requestProcessorsFactory = requestProcessorsFactory;
        _antiFlooder = antiFlooder;
        _authorizator = authorizator;
        _securitySettings = securitySettings;
        _externalProxyConnectionParametersChecker = externalProxyConnectionParametersChecker;
        _multiServerDisabledFeaturesInfoProvider = multiServerDisabledFeaturesInfoProvider;
    }

    /// <summary>
    /// Raised from the network thread after the connection is closed and the worker is marked
    /// finished; exceptions thrown by handlers are logged and swallowed.
    /// </summary>
    public event EventHandler WorkerShutdown;

    /// <summary>
    /// Возвращает признак запрошенной остановки рабочего потока.
    /// </summary>
    private bool CheckStopRequested()
    {
        // Captured in a lambda by ServerWorkCourse, so request handling can poll for a stop
        // without access to the lock.
        lock (_workerLock)
            return _isStopRequested;
    }

    /// <summary>
    /// Выполняет обслуживание входящих запросов.
    /// </summary>
    private void NetworkHandler()
    {
        // The id registers this thread in the shared monitor. The status strings below report
        // which step the thread is on, and the outer finally removes the entry on every path.
        int ThreadId = NetworkThreadsMonitor.CreateThreadToStatisticsAndReturnThreadsId();
        NetworkThreadsMonitor.UpdateStatusOfThreadById("Starting", ThreadId);
        try
        {
            LoggerExtensions.LogDebug(this, "New connection");
            // With no context there is no response to close, so the error is logged and the thread
            // ends without raising WorkerShutdown or setting IsFinished.
            if (_context == null)
            {
                try
                {
                    LoggerExtensions.LogError(this, "A zero context is transmitted to the client request processing flow.");
                }
                catch (Exception ex)
                {
                    LoggerExtensions.LogException(this, ex, "Error writing in the log.");
                }
                return;
            }
            if (_context != null)
            {
                var request = _context.Request;
                if (request == null)
                {
                    // Thrown outside the inner try, so response cleanup and WorkerShutdown are
                    // skipped and only the outer catch logs it.
                    throw new WebServerException("Failed to read the customer's request.");
                }

                var response = _context.Response;
                try
                {
                    DoClientConnection(request, response, _context.TransportType, ThreadId);
                }
                catch (ProtocolViolationException ex)
                {
                    // Protocol violations are logged at debug level only. Other failures,
                    // including rethrown processor lookup errors and malformed version headers,
                    // are logged as exceptions.
                    LoggerExtensions.LogDebug(this, string.Format("{0} {1}", ex, "Ошибка при обработке запроса клиента : protocol violation exception."));
                }
                catch (Exception ex)
                {
                    LoggerExtensions.LogException(this, ex, "Error processing a customer request.");
                }

                finally
                {
                    // по отдельности, закрываем, освобождаем и останавливаем сетевые потоки
                    NetworkThreadsMonitor.UpdateStatusOfThreadById("Closing_response.OutputStream", ThreadId);
                    // The output stream is closed first, then the response, then Reconnect is
                    // called. The first two steps have their own catches, so a failed close does
                    // not skip the later steps, while a failure in Reconnect falls to the outer
                    // catch.
                    try
                    {
                        try
                        {
                            response.OutputStream.Close();
                        }
                        catch (Exception ex)
                        {
                            LogHost.LogDebugMessage("dfkdfkmfgk " + ex.Message);
                        }
                        NetworkThreadsMonitor.UpdateStatusOfThreadById("Closing_response", ThreadId);
                        try
                        {
                            response.Close();
                        }
                        catch (Exception ex)
                        {
                            LogHost.LogDebugMessage("dfkdsdfgfgfkmfgk " + ex.Message);
                        }
                        NetworkThreadsMonitor.UpdateStatusOfThreadById("Closing_response.Abort", ThreadId);
                        response.Reconnect();
                    }
                    catch (Exception ex)
                    {
                        LoggerExtensions.LogException(this, ex, "Error closing the connection to the client.");
                    }
                    NetworkThreadsMonitor.UpdateStatusOfThreadById("Closing_stopped", ThreadId);

                    // Both flags change in one locked block before WorkerShutdown is raised.
                    lock (_workerLock)
                    {
                        _isStopRequested = false;
                        _isFinished = true;
                    }

                    try
                    {
                        WorkerShutdown?.Invoke(this, new EventArgs());
                    }
                    catch (Exception ex)
                    {
                        LoggerExtensions.LogException(this, ex, "Error in the Workershutdown event handler.");
                    }
                    LoggerExtensions.LogDebug(this, "The connection is closed.");
                }
            }
        }
        catch (Exception ex)
        {
            // Catches what escapes the inner handling, such as the missing-request exception
            // above.
            LoggerExtensions.LogException(this, ex, "");
        }
        finally
        {
            NetworkThreadsMonitor.DeleteThreadFromStatisticsById(ThreadId);
        }

    }

    private void DoClientConnection(IEndpointInfo request, IResponseInfo response, NetworkType networkType, int ThreadId)
    {

        IChannelStatus channelStatus;
        IUserHolder userHolder;
        IErrorHandler requestHelpers;

        // The handler shares the monitor and thread id, so it can update this thread's status, and
        // it receives the stop check as a delegate.
        var webRequestHandler = new ServerWorkCourse(_context, NetworkThreadsMonitor, ThreadId, _requestProcessorsFactory, _antiFlooder, () => CheckStopRequested())
        { UserSessionIdentifier = AppServerInfo };
        IServerRequestInfo serverRequest;

        try
        {
            // Also yields the channel status, the user holder that is passed to the processor
            // factory, and the error handler that sends each rejection below back to the client.
            serverRequest = webRequestHandler.DeserializeRequest(request, response, networkType, out channelStatus, out userHolder, out requestHelpers);
        }
        catch (Exception e)
        {
            throw new GardalorException("Error when receiving a customer request.", e);
        }

        // A null request or channel status ends the connection without sending an error from here.
        if ((serverRequest == null) || (channelStatus == null))
            return;

        // With security enabled, the connection is refused when it counts as an internal server
        // connection. The configured threshold is included in the message.
        if (_securitySettings.IsEnabled && this.CheckForInternalServerConnection(request))
        {
            requestHelpers.HandleError(new ServerHttpConnectionsDeniedException(_securitySettings.Threshold.ToString()));
            return;
        }

        // The protocol version header, consulted only when the channel is paused.
        string email = request.Headers[HttpHelper.ProtocolVersionHeader];
        if (channelStatus.IsPaused)
        {
            string incompatibleString = string.Empty;

            if (string.IsNullOrEmpty(email))
            {
                incompatibleString = ServiceModel.ConfiguratorWrongVersion;
            }
            else
            {
                // Version.Parse throws on a malformed header, which ends the connection through
                // NetworkHandler's catch. For example, "1.11" compares below 1.12 and is rejected,
                // while "1.12" or "2.0" passes.
                Version emailVersion = Version.Parse(email);
                Version origVersion = Version.Parse("1.12");
                if (emailVersion < origVersion)
                {
                    incompatibleString = ServiceModel.ConfiguratorWrongVersion;
                }
            }

            if (!string.IsNullOrEmpty(incompatibleString))
            {
                requestHelpers.HandleError(new ServerRequestErrorException(incompatibleString));
                return;
            }
        }           

        // The two branches are exclusive on server state. A licence error rejects only connected
        // channels, and an incorrect configuration rejects only channels that are not ready.
        if (VideoServerFacade.IsProviderAvailable && VideoServerFacade.ServerState == ServerStates.LicenceError)
        {
            if (channelStatus.IsConnected)
            {
                requestHelpers.HandleError(new ServerLicenseException(string.Empty));
                return;
            }
        }
        else if (VideoServerFacade.IsProviderAvailable && VideoServerFacade.ServerState == ServerStates.IncorrectConfig)
        {
            if (!channelStatus.IsReady)
            {
                requestHelpers.HandleError(new ServerIncorrectConfigException(string.Empty));
                return;
            }
        }

        // авторизация
        try
        {
            // When ServerWorkCourse decides the request and channel need no authentication, this
            // block is skipped and this method does not assign userHolder.User.
            if (ServerWorkCourse.RequiresAuthentication(request, channelStatus))
            {
                // Users other than internal and cloud types are refused when the disabled-features
                // info marks Active Directory authentication. The attempt is recorded in the flood
                // guard against the remote address.
                if (serverRequest.Credentials.UserType != UserType.Internal && serverRequest.Credentials.UserType != UserType.Cloud && _multiServerDisabledFeaturesInfoProvider.GetDisabledFeaturesInfo().ActiveDirectoryAuthentication)
                {
                    string message = "Active Directory authentication not supported";

                    _antiFlooder.SetValue(userHolder.RemoteAddress,
                        serverRequest.GetType().Name + " : " + message
                        );

                    ServerNotAuthentificatedException ex = new ServerNotAuthentificatedException(message);
                    requestHelpers.HandleError(ex);

                    return;
                }

                AuthorizationResult authorizationResult = _authorizator.AuthorizeUser(serverRequest.Credentials, userHolder.ClientData);

                // Both authentication-failure cases record a flood guard entry, whereas blocked
                // users and reached connection limits only send an error. An unrecognized status
                // throws, and nothing in this method catches it.
                switch (authorizationResult.Status)
                {
                    case AuthStatus.AdAuthorizationFailed:
                        _antiFlooder.SetValue(userHolder.RemoteAddress,
                            serverRequest.GetType().Name + " : AD auth failed"
                            );

                        requestHelpers.HandleError(new AdAuthenticationFailedException(string.Empty));
                        break;

                    case AuthStatus.AuthorizationFailed:
                        _antiFlooder.SetValue(userHolder.RemoteAddress,
                            serverRequest.GetType().Name + " : auth failed"
                            );

                        requestHelpers.HandleError(new ServerNotAuthentificatedException(string.Empty));
                        break;

                    case AuthStatus.UserBlocked:
                        requestHelpers.HandleError(new ServerUserBlockedException(ConfigStorage.Errors.UserBlocked));
                        break;

                    case AuthStatus.Success:
                        userHolder.User = authorizationResult.User;
                        break;

                    case AuthStatus.LimitConnectionsIsReached:
                        requestHelpers.HandleError(new ServerConnectionsLimitReachedException(ConfigStorage.Errors.UserLimitExceeded));
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("AuthStatus");
                }

                // Every non-success status has already sent its error, so the request is dropped
                // before any processor is created.
                if (authorizationResult.Status != AuthStatus.Success)
                {
                    return;
                }
            }

            // The processor is assigned and configured while the instance lock is held, so readers
            // of CurrentProcessor and LoggedProcessor who take that lock see it only after setup.
            lock (this)
            {
                _requestProcessor = _requestProcessorsFactory.ProcessRequest<IServerRequestInfo>(serverRequest, userHolder);
                LoggedProcessor = _requestProcessor as ProxyRequestProcessor;
                _requestProcessor.Logger3 = _logger;
                _requestProcessor.SetAntiFlooder(_antiFlooder);
                NetworkThreadsMonitor.UpdateStatusOfThreadById(
                    string.Format("Processing request ip: {0} type: {1}",
                                  _requestProcessor.ServiceName,
                                  _requestProcessor),
                    ThreadId);
            }
        }
        catch (ServerRequestProcessorNotFoundException ex)
        {
            // The client is sent the error, then the exception is rethrown so NetworkHandler logs
            // it.
            requestHelpers.HandleError(ex);
            throw;
        }

        try
        {
            Exception validationException = _requestProcessor.ValidateRequest(serverRequest);
            if (validationException != null)
            {
                requestHelpers.HandleError(validationException);
                return;
            }

            // Recover runs only after validation has passed, immediately before processing.
            requestHelpers.Recover();
            _requestProcessor.ProcessRequest(serverRequest);
        }
        finally
        {
            // The processor is disposed on every path through this block, including failed
            // validation and an exception from ProcessRequest.
            _requestProcessor.Dispose();
        }
    }

    private bool CheckForInternalServerConnection(IEndpointInfo httpRequest)
    {
        // Websocket requests never count as internal server connections.
        if (httpRequest.IsWebSocketRequest)
            return false;

        // Requests without a ClientType header are not refused by this check.
        string clientTypeFromHttpHeader = httpRequest.Headers["ClientType"];
        if (clientTypeFromHttpHeader == null)
            return false;
        
        // Query strings that the proxy parameter checker accepts exempt the request.
        if (_externalProxyConnectionParametersChecker.ValidateParameters(httpRequest.QueryString))
            return false;

        var compObj = StringComparison.InvariantCultureIgnoreCase;
        
        // The comparison ignores case, so "server" and "SERVER" both match Server and are allowed.
        if (string.Equals(clientTypeFromHttpHeader, ClientType.Server.ToString(), compObj))
            return false;

        return true;
    }

    #region Члены ILogFormatter
    IMcLogger ILogFormatter.Logger
    {
        get { return _logger; }
    }
    /// <summary>
    /// Messages are logged exactly as given, without client details added.
    /// </summary>
    string ILogFormatter.GetFormattedLogStr(string info)
    {
        return info;
    }
    #endregion

    /// <summary>
    /// Ожидает завершения сетевого потока в течение заданного времени.
    /// </summary>
    internal bool JoinThread(int res)
    {
        // Waits up to res milliseconds and returns false if the thread is still running. Passing
        // -1 waits without limit, and any other negative value throws.
        return _networkThread.Join(res);
    }

    /// <summary>
    /// Guards the stop and finished flags; the processor fields are guarded by a lock on the
    /// instance instead.
    /// </summary>
    private readonly object _workerLock = new object();
    private volatile bool _isStopRequested;
    private volatile bool _isFinished;
    private readonly Thread _networkThread;
    private readonly Guid _sessionId;
    private readonly ClientSession _context;
    private IRequestProcessor2 _requestProcessor;
    private ProxyRequestProcessor _loggedProcessor;
    private readonly IRequestProcessor _requestProcessorsFactory;
    private readonly IMcLogger _logger;
    private readonly FloodGuard _antiFlooder;
    readonly IAuthorizator _authorizator;
    string _appServerInfo;

    readonly SecuritySettings _securitySettings;
    readonly IQueryParameterMatcher _externalProxyConnectionParametersChecker;


    /// <summary>
    /// Static and shared by all workers, so every connection thread is registered in the same
    /// monitor.
    /// </summary>
    public static Gardalor.Util.ThreadsMonitor NetworkThreadsMonitor = new Gardalor.Util.ThreadsMonitor("NetworkServerWorker");

    readonly IFeatureStatusService _multiServerDisabledFeaturesInfoProvider;
}
