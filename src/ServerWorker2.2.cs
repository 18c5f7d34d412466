/*
 * Serves one HttpListenerContext on its own background thread. Run starts the thread. It reads the
 * request through an HttpRequestHandler, then checks the client's version and product type, the
 * server state and the credentials. It then resolves a request processor from the factory,
 * validates and runs it, and disposes it. Once the request object has been obtained, a finally
 * block closes and aborts the response, clears the busy flag, sets the shutdown flag and raises
 * WorkerShutdown. The two flags are guarded by syncObj, while the current processor and session
 * are guarded by locking the instance itself.
 */
using System;
using System.Net;
using System.Threading;

using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;
using Localization;

/// <summary>
///     Обработчик клиентских сообщений.
/// </summary>
public class ServerWorker2 : ILogFormatter
{
    #region Debug

    /// <summary>
    ///     Монитор потоков.
    /// </summary>
    public static ThreadsMonitor NetworkThreadsMonitor = new ThreadsMonitor("NetworkServerWorker");

    #endregion

    #region Fields

    /// <summary>
    ///     Флаг, указывающий что поток обработки клиентских запросов выполняется (работает с клиентом).
    /// </summary>
    private volatile bool _workerBusy;

    /// <summary>
    ///     Флаг, указывающий, что поток обработки клиентских запросов завершил свою работу.
    /// </summary>
    private volatile bool _workerShutdown;

    /// <summary>
    ///     Поток обработки клиентских запросов.
    /// </summary>
    private readonly Thread _workerThread;

    private readonly Guid _id;

    private readonly HttpListenerContext _context;

    private readonly IMcLogger _logger;

    /// <summary>
    /// Set in StubWorkerLoop while the instance is locked, and read through CurrentProcessor under
    /// the same lock.
    /// </summary>
    private IRequestProcessor _requestProcessor;

    /// <summary>
    /// Assigned only when the resolved processor is a WorkerSession; the setter ignores null, so a
    /// non-session processor leaves any earlier value in place.
    /// </summary>
    private WorkerSession _currentSession;

    /// <summary>
    /// Required: the constructor throws ArgumentNullException when it is null.
    /// </summary>
    private readonly IEntityResolver _requestProcessorsFactory;

    /// <summary>
    /// Passed to the request handler and to the resolved processor, and used directly to record
    /// failed authentication for the client's address.
    /// </summary>
    private readonly AntiFlooder _antiFlooder;

    private readonly IAuthorizator _authorizator;

    /// <summary>
    /// The constructor's serverName argument only selects the logger; this field is set only
    /// through ServerName and becomes the handler's ClientName.
    /// </summary>
    private string _serverName;

    #endregion

    #region Public Methods

    /// <summary>
    ///     Запуск потока обработки клиентских запросов.
    /// </summary>
    public void Run()
    {
        // Thread.Start throws if called a second time, so Run must be called once per worker.
        _workerThread.Start();
    }

    /// <summary>
    ///     Отметка о том, что обработчик занят работой с клиентом.
    /// </summary>
    public void MarkAsRunning()
    {
        // The busy flag is cleared only in OnWork's closing block, which also sets the shutdown
        // flag.
        lock (syncObj)
            _workerBusy = true;
    }

    #endregion

    #region Identity

    /// <summary>
    ///     Идентификатор обработчика.
    /// </summary>
    public Guid Id { get { return _id; } }

    #endregion

    #region Properties

    /// <summary>
    ///     Признак того, что обработчик работает с клиентом.
    /// </summary>
    public bool IsRunning
    {
        get
        {
            // Uses the same lock object as every writer of the flag.
            lock (syncObj)
            {
                return _workerBusy;
            }
        }
    }

    /// <summary>
    ///     Признак того, что обработчик завершил свою работу.
    /// </summary>
    public bool IsClosed
    {
        get
        {
            lock (syncObj)
            {
                return _workerShutdown;
            }
        }
    }

    /// <summary>
    ///     Обработчик запроса клиента.
    /// </summary>
    public IRequestProcessor CurrentProcessor
    {
        get
        {
            // Because StubWorkerLoop holds this lock while it configures the processor, a reader
            // waits until the logger and anti-flooder have been attached.
            lock (this)
            {
                return _requestProcessor;
            }
        }
    }

    /// <summary>
    ///     Сессия обработки запроса клиента.
    /// </summary>
    public WorkerSession CurrentSession
    {
        get
        {
            lock (this)
            {
                return _currentSession;
            }
        }
        // A null value is ignored rather than clearing the session.
        private set 
        {
            if (value != null)
                _currentSession = value;
        }
    }

    public string ServerName
    {
        get { return _serverName; }
        set { _serverName = value; }
    }

    #endregion

    #region Private Fields

    /// <summary>
    /// Guards only the busy and shutdown flags; the processor and session use lock(this) instead.
    /// </summary>
    private readonly object syncObj = new object();

    #endregion

    #region Constructor

    /// <summary>
    /// The context must be non-null here, because its Request is read to name the thread.
    /// </summary>
    public ServerWorker2(Guid id, HttpListenerContext context, string serverName, IEntityResolver requestProcessorsFactory, AntiFlooder antiFlooder, IAuthorizator authorizator)
    {
        if (requestProcessorsFactory == null)
            throw new ArgumentNullException("requestProcessorsFactory");
        _id = id;
        _context = context;
        // As a background thread it does not keep the process alive; its name carries the
        // request's hash code in hex.
        _workerThread = new Thread(OnWork) { IsBackground = true, Name = string.Format("Server Worker: {0:X}", context.Request.GetHashCode()) };
        _logger = LogHost.GetLogger2(serverName);
        _requestProcessorsFactory = requestProcessorsFactory;
        _antiFlooder = antiFlooder;
        _authorizator = authorizator;
    }

    #endregion

    /// <summary>
    ///     Событие, возникающее при завершении работы обработчика.
    /// </summary>
    public event EventHandler WorkerShutdown;

    /// <summary>
    /// Handed to HttpRequestHandler as its ReadinessCheck delegate, so the handler can query the
    /// busy flag under syncObj.
    /// </summary>
    private bool IsBusyUntillException()
    {
        lock (syncObj)
        {
            return _workerBusy;
        }
    }

    /// <summary>
    ///     Начало работы обработчика (получение и обработка запроса клиента).
    /// </summary>
    private void OnWork()
    {
        // The returned id keys every status update below, and the outer finally removes the entry
        // again.
        var idThread = NetworkThreadsMonitor.CreateThreadToStatisticsAndReturnThreadsId();
        NetworkThreadsMonitor.UpdateStatusOfThreadById("Starting", idThread);
        try
        {
            this.LogDebug("Новое соединение");

            // With a null context the worker only logs and returns: the flags are not changed and
            // WorkerShutdown is not raised, though the monitor entry is still removed.
            if (_context == null)
            {
                try
                {
                    this.LogError("В поток обработки клиентского запроса передан нулевой контекст.");
                }
                catch (Exception e2)
                {
                    this.LogException(e2, "Ошибка при записи в лог.");
                }
                return;
            }


            if (_context != null)
            {
                HttpListenerRequest request = _context.Request;
                // This throw reaches the outer catch, so it skips the response-closing block with
                // its flag update and event.
                if (request == null)
                    throw new WebServerException("Не удалось прочитать запрос клиента.");
                HttpListenerResponse httpResponse = _context.Response;

                try
                {
                    StubWorkerLoop(request, httpResponse, idThread);
                }
                catch (ProtocolViolationException protocolException)
                {
                    // Protocol violations are logged only at debug level; all other failures are
                    // logged as exceptions.
                    this.LogDebug($"{protocolException} {"Ошибка при обработке запроса клиента : protocol violation exception."}");
                }
                catch (Exception ex)
                {
                    this.LogException(ex, "Ошибка при обработке запроса клиента.");
                }
                finally
                {
                    // The response is shut down in three steps: OutputStream.Close, then Close,
                    // then Abort. Each of the first two has its own catch so that its failure does
                    // not skip the later steps. A failure in Abort falls to the catch below.
                    NetworkThreadsMonitor.UpdateStatusOfThreadById("Closing_response.OutputStream", idThread);
                    try
                    {
                        try
                        {
                            httpResponse.OutputStream.Close();
                        }
                        catch (Exception ex)
                        {
                            LogHost.LogDebug($"dfkdfkmfgk {ex.Message}");
                        }
                        NetworkThreadsMonitor.UpdateStatusOfThreadById("Closing_response", idThread);
                        try
                        {
                            httpResponse.Close();
                        }
                        catch (Exception ex)
                        {
                            LogHost.LogDebug($"dfkdsdfgfgfkmfgk {ex.Message}");
                        }
                        NetworkThreadsMonitor.UpdateStatusOfThreadById("Closing_response.Abort", idThread);
                        httpResponse.Abort();
                    }
                    catch (Exception ex)
                    {
                        this.LogException(ex, "Ошибка при закрытии соединения с клиентом.");
                    }
                    NetworkThreadsMonitor.UpdateStatusOfThreadById("Closing_stopped", idThread);
                    // The flags are updated before the event is raised, so handlers already see
                    // IsRunning false and IsClosed true.
                    lock (syncObj)
                    {
                        _workerBusy = false;
                        _workerShutdown = true;
                    }
                    try
                    {
                        // Copying the delegate to a local first means an unsubscribe between the
                        // null check and the call cannot make the call hit null.
                        var shutdown = WorkerShutdown;
                        if (shutdown != null)
                            shutdown(this, new EventArgs());
                    }
                    catch (Exception ex)
                    {
                        this.LogException(ex, "Ошибка в обработчике события WorkerShutdown.");
                    }
                    this.LogDebug("Соединение закрыто.");
                }
            }
        }
        catch (Exception e)
        {
            this.LogException(e, "");
        }
        finally
        {
            // Runs on every exit path, including the early return for a null context.
            NetworkThreadsMonitor.DeleteThreadFromStatisticsById(idThread);
        }
    }

    private void StubWorkerLoop(HttpListenerRequest httpRequest, HttpListenerResponse httpResponse, int idThreadMonitor)
    {
        // A new handler is built for each request, with this worker's busy check and its
        // anti-flooder.
        var stubWorker = new HttpRequestHandler(_context, NetworkThreadsMonitor, idThreadMonitor, _requestProcessorsFactory, _antiFlooder, new ReadinessCheck(IsBusyUntillException)) { ClientName = ServerName };

        IConnectionDescriptor clientRequest;
        IListItemState serverSideClientSocket;
        IUserContext userContext;
        IErrorHandler response;
        try
        {
            // Besides the descriptor, the handler returns the socket state, the user context and
            // the error responder through out parameters. Its failures are wrapped in
            // GardalorException and logged by OnWork.
            clientRequest = stubWorker.ProcessRequest(httpRequest, httpResponse, out serverSideClientSocket, out userContext, out response);
        }
        catch (Exception ex)
        {
            throw new GardalorException("Ошибка при получении запроса клиента.", ex);
        }

        // Nothing is written back here; OnWork's finally still closes the response.
        if (clientRequest == null || serverSideClientSocket == null)
            // Не удалось прочитать клиентский запрос. 
            return;

        var type = httpRequest.Headers[HttpHelper.ProtocolVersionHeader];

        var clientName = httpRequest.Headers[HttpHelper.ProductTypeHeader];
        // Version and product checks run only for locked sockets. A missing or different protocol
        // version yields the wrong-version message. A product type that differs case-insensitively
        // from the SDK name replaces that message, because it is assigned later. A missing product
        // header is not checked.
        if (serverSideClientSocket.IsLocked)
        {
            var configurationFaultMessage = string.Empty;
            if (String.IsNullOrEmpty(type) || type != ProductTypeRegistry.SDKVersion.BaseVersion)
            {
                configurationFaultMessage = Localization.Strings.ServerLib.ServerWorker.ConfiguratorWrongVersion;
            }

            if (clientName != null && String.Compare(clientName, ProductTypeRegistry.SDKVersion.Name,
                StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                configurationFaultMessage = String.Format(Localization.Strings.ServerLib.ServerWorker.WrongType,
                    ProductInfoFormatter.GetProductInfo(ProductTypeRegistry.SDKVersion, clientName),
                    ProductInfoFormatter.GetProductInfo(ProductTypeRegistry.SDKVersion));
            }

            if (!String.IsNullOrEmpty(configurationFaultMessage))
            {
                response.HandleError(new Gardalor.ClientServer.ServerRequestErrorException(configurationFaultMessage));
                return;
            }
        }

        // These checks apply only once a server core is set. A licence error rejects sockets whose
        // CanSave is true, and an incorrect configuration rejects every socket that is not a
        // configurator.
        if (ServerGateway.IsServerCoreSet && ServerGateway.ServerState == ServerStates.LicenceError &&
            serverSideClientSocket.CanSave)
        {
            response.HandleError(new ServerLicenseException(String.Empty));
            return;
        }
        if (ServerGateway.IsServerCoreSet && ServerGateway.ServerState == ServerStates.IncorrectConfig &&
                            !serverSideClientSocket.IsConfigurator )
        {
            response.HandleError(new ServerIncorrectConfigException(String.Empty));
            return;
        }

        IRequestProcessor processor;
        try
        {
            // Authentication runs only for enabled sockets. If no stored user matches, the
            // credentials must pass the superuser check. Otherwise the anti-flooder records the
            // failure, tagged with the descriptor's type name, and the request is rejected. The
            // blocked-user check applies to both kinds of login, and only a stored user is placed
            // on the user context.
            if (serverSideClientSocket.IsEnabled)
            {
                var user = _authorizator.TryGetAuthenticatedUser(clientRequest.Credentials);
                bool isRealUser = user != null; // ! пользователь может отсутствовать в базе, но быть со специальными правами суперпользователя, определяемыми в конфиге     

                if (!isRealUser)
                {
                    if (!_authorizator.AuthenticateSuperUser(clientRequest.Credentials))
                    {                            
                        _antiFlooder.RegisterError(userContext.IAddress, string.Format("{0} : auth failed", clientRequest.GetType().Name));     
                        response.HandleError(new ServerNotAuthentificatedException(String.Empty));
                        return;
                    }
                }

                if (_authorizator.IsUserBlocked(clientRequest.Credentials))
                {
                    response.HandleError(new ServerUserBlockedException(Localization.Strings.ConfigStorage.Errors.UserBlocked));
                    return;
                }

                if (isRealUser)
                    userContext.User = user;
            }

            // Resolution and configuration happen under the instance lock, so CurrentProcessor and
            // CurrentSession never expose a half-configured processor.
            lock (this)
            {
                processor = _requestProcessorsFactory.ResolveWithUser<IConnectionDescriptor>(clientRequest, userContext);
                _requestProcessor = processor;
                CurrentSession = processor as WorkerSession;
                processor.Logger3 = _logger;
                processor.SetAntiFlooder(_antiFlooder);
                NetworkThreadsMonitor.UpdateStatusOfThreadById($"Processing request ip: {processor.RequestName} type: {processor}", idThreadMonitor);
            }
        }
        catch (ServerRequestProcessorNotFoundException ex)
        {
            // The error is sent to the client and then rethrown, so OnWork also logs it.
            response.HandleError(ex);
            throw;
        }

        try
        {
            // Validation returns an exception instead of throwing; null means the request is
            // valid. Recover is called before processing. The processor is disposed whether
            // processing succeeds or throws.
            Exception exception = processor.ValidateRequest(clientRequest);
            if (exception == null)
            {
                response.Recover();
                processor.ProcessRequest(clientRequest);
            }
            else
                response.HandleError(exception);
        }
        finally
        {
            processor.Dispose();
        }

    }
    
    /// <summary>
    /// Explicit ILogFormatter members: the logger selected in the constructor, and a formatter that
    /// returns the text unchanged.
    /// </summary>
    IMcLogger ILogFormatter.Logger
    {
        get { return _logger; }
    }

    string ILogFormatter.GetFormattedLogStr(string info)
    {
        return info;
    }

    #region Methods

    /// <summary>
    ///     Дождаться завершения работы обработчика.
    /// </summary>
    /// <returns>Признак завершения работы.</returns>
    /// <param name="timeout">Время ожидания в миллисекундах.</param>
    internal bool JoinThread(int timeout)
    {
        // Returns true if the thread finishes within the timeout. Thread.Join throws on a thread
        // that was never started, so Run must come first.
        return _workerThread.Join(timeout);
    }

    #endregion
}
