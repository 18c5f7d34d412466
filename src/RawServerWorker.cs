/*
 * Serves one HttpListener request on its own background thread. StartWorker launches
 * _WorkerEntryPoint, which registers the thread in the shared NetworkThreadsMonitor, passes the
 * request to _ProcessRequest, then closes the response, marks the worker stopped and raises
 * WorkerShutdown. _ProcessRequest parses the request through HttpRequestHandler and rejects it
 * through the error observer on version, licence, configuration or authentication checks. If it
 * passes, it resolves an IRequestProcessor from the factory, validates it, runs it and disposes
 * it. ClientInfo is read when processing starts, so it must be set before StartWorker for the
 * handler to receive it.
 */
using System;
using System.Net;
using System.Threading;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Util;

public class RawServerWorker : ILogFormatter
{
    #region Fields

    private volatile bool _isInWork;

    /// <summary>
    /// Becomes true only in the closing block, just before WorkerShutdown is raised. It stays false
    /// if the entry point returns or throws before reaching that block.
    /// </summary>
    private volatile bool _isStopped;

    private readonly Thread _workerThread;

    private readonly Guid _id;

    private readonly HttpListenerContext _context;

    private readonly IMcLogger _logger;

    private IRequestProcessor _curRawRequestProcessor;

    private WebRequestProcessor _curRawServerWorker;

    private readonly IComponentResolver _requestProcessorsFactory;

    private readonly FlooderMonitor _antiFlooder;

    private readonly IAuthenticator _authenticator;

    #endregion

    #region Properties

    public bool IsRunning
    {
        get
        {
            lock (_sync)
            {
                return _isInWork;
            }
        }
    }

    public bool IsStopped
    {
        get
        {
            lock (_sync)
            {
                return _isStopped;
            }
        }
    }

    #endregion

    #region Methods

    public void StartWorker()
    {
        _workerThread.Start();
    }

    public void RequestStop()
    {
        lock (_sync)
        {
            _isInWork = true;
        }
    }

    /// <summary>
    /// Shared by all workers. Each worker thread registers itself here, reports its current step as
    /// a status string, and is removed in the entry point's outer finally.
    /// </summary>
    public static Gardalor.Util.ThreadsMonitor NetworkThreadsMonitor = new Gardalor.Util.ThreadsMonitor("NetworkServerWorker");            

    #endregion

    private readonly object _sync = new object();

    public Guid Id
    {
        get
        {
            return _id;
        }
    }

    public IRequestProcessor Processor
    {
        get
        {
            lock (this)
            {
                return _curRawRequestProcessor;
            }
        }
    }

    public WebRequestProcessor ActiveWebProcessor
    {
        get
        {
            lock (this)
            {
                return _curRawServerWorker;
            }

        }
        // Null is ignored, so resolving a processor that is not a WebRequestProcessor leaves any
        // earlier value in place.
        private set
        {
            if (value != null)
            {
                _curRawServerWorker = value;
            }
        }
    }

    private string _requestId;

    /// <summary>
    /// Copied into HttpRequestHandler.ClientToken at the start of _ProcessRequest.
    /// </summary>
    public string ClientInfo
    {
        get
        {
            return _requestId;
        }
        set
        {
            _requestId = value;
        }
    }

    #region Constructors

    /// <summary>
    /// Only requestProcessorsFactory is checked for null. context is dereferenced when the thread
    /// is named, and antiFlooder and authenticator are stored as given. The thread is created here
    /// but does not run until StartWorker.
    /// </summary>
    public RawServerWorker
    (
        Guid id,
        HttpListenerContext context,
        string serverName,
        IComponentResolver requestProcessorsFactory,
        FlooderMonitor antiFlooder,
        IAuthenticator authenticator
    )
    {
        if (requestProcessorsFactory == null)
        {
            throw new ArgumentNullException("requestProcessorsFactory");
        }

        _id = id;
        _context = context;
        // As a background thread it does not keep the process alive. Its name uses the request's
        // hash code in hex, so a hash of 255 gives "Server Worker: FF".
        _workerThread = new Thread(_WorkerEntryPoint)
        {
            IsBackground = true,
            Name = string.Format("Server Worker: {0:X}", context.Request.GetHashCode())
        };

        _logger = SourceLogManager.GetLogger(serverName);
        _requestProcessorsFactory = requestProcessorsFactory;
        _antiFlooder = antiFlooder;

        _authenticator = authenticator;
    }

    #endregion

    #region Events

    /// <summary>
    /// Raised from the entry point's closing block after IsStopped is set. Exceptions from handlers
    /// are logged and not rethrown.
    /// </summary>
    public event EventHandler WorkerShutdown;

    #endregion

    #region Private Methods

    /// <summary>
    /// Handed to HttpRequestHandler as a ConditionCheck delegate so the handler can poll the flag
    /// while it works.
    /// </summary>
    private bool _IsInWork()
    {
        lock (_sync)
        {
            return _isInWork;
        }
    }

    private void _WorkerEntryPoint()
    {
        // The returned id keys every later status update and the final removal from the monitor.
        int currentThreadId = NetworkThreadsMonitor.CreateThreadToStatisticsAndReturnThreadsId();
        NetworkThreadsMonitor.UpdateStatusOfThreadById("Starting", currentThreadId);
        
        try
        {
            WorkerLog.Warning(this, "Новое соединение");

            // Returning here still runs the outer finally, which removes the thread from the
            // monitor. Nothing is closed and WorkerShutdown is not raised.
            if (_context == null)
            {
                try
                {
                    WorkerLog.Error(this, "В поток обработки клиентского запроса передан нулевой контекст.");
                }
                catch (Exception ex)
                {
                    WorkerLog.Critical(this, ex, "Ошибка при записи в лог.");
                }

                return;
            }

            if (_context != null)
            {
                HttpListenerRequest request = _context.Request;
                if (request == null)
                {
                    // Thrown before the inner try, so the closing block below is skipped and only
                    // the outer catch logs it.
                    throw new WebServerException("Не удалось прочитать запрос клиента.");
                }

                HttpListenerResponse response = _context.Response;
                // Protocol violations are logged as warnings and any other failure as critical. In
                // either case the finally closes the connection.
                try
                {
                    _ProcessRequest(request, response, currentThreadId);
                }
                catch (ProtocolViolationException ex)
                {
                    WorkerLog.Warning(this, string.Format("{0} {1}", ex, "Ошибка при обработке запроса клиента : protocol violation exception."));
                }
                catch (Exception ex)
                {
                    WorkerLog.Critical(this, ex, "Ошибка при обработке запроса клиента.");
                }
                finally
                {
                    // Each closing step first records its name in the monitor, so a step that
                    // hangs is visible in the thread statistics.
                    NetworkThreadsMonitor.UpdateStatusOfThreadById("Closing_response.OutputStream",currentThreadId);
                    try
                    {
                        // OutputStream.Close and Close each have their own catch, so a failure in
                        // one still lets the next step run.
                        try
                        {
                            response.OutputStream.Close();
                        }
                        catch (Exception exeptGlob)
                        {
                            SourceLogManager.Warning("dfkdfkmfgk " + exeptGlob.Message);
                        }                                                         
                        NetworkThreadsMonitor.UpdateStatusOfThreadById("Closing_response", currentThreadId);
                        try
                        {
                            response.Close();
                        }
                        catch (Exception exeptGlob)
                        {
                            SourceLogManager.Warning("dfkdsdfgfgfkmfgk " + exeptGlob.Message);
                        }
                        
                        NetworkThreadsMonitor.UpdateStatusOfThreadById("Closing_response.Abort", currentThreadId);
                        // This step has no catch of its own. An exception here jumps to the
                        // enclosing catch, and the flag update and WorkerShutdown below still run.
                        response.Abort();
                    }
                    catch (Exception ex)
                    {
                        WorkerLog.Critical(this, ex, "Ошибка при закрытии соединения с клиентом.");
                    }

                    NetworkThreadsMonitor.UpdateStatusOfThreadById("Closing_stopped", currentThreadId);

                    lock (_sync)
                    {
                        _isInWork = false;
                        _isStopped = true;
                    }

                    try
                    {
                        // Copying the delegate to a local keeps a handler removed on another
                        // thread from making it null between the check and the call.
                        var eventHandler = WorkerShutdown;
                        if (eventHandler != null)
                        {
                            eventHandler(this, new EventArgs());
                        }
                    }
                    catch (Exception ex)
                    {
                        WorkerLog.Critical(this, ex, "Ошибка в обработчике события WorkerShutdown.");
                    }

                    WorkerLog.Warning(this, "Соединение закрыто.");
                }
            }
        }
        catch (Exception ex)
        {
            WorkerLog.Critical(this, ex);
        }
        finally
        {
            NetworkThreadsMonitor.DeleteThreadFromStatisticsById(currentThreadId);
        }
    }

    /// <summary>
    /// Each rejection is reported through errorObserver and ends the method without throwing. Parse
    /// failures are wrapped in GardalorException, and a missing processor is reported and then
    /// rethrown; both reach the caller's critical log.
    /// </summary>
    private void _ProcessRequest(HttpListenerRequest req, HttpListenerResponse resp, int currentThreadId)
    {
        IRequestContext reqProcParams;
        IChannelStatus channelStatus;
        IErrorObserver errorObserver;
        var requestHandler = new HttpRequestHandler(_context, NetworkThreadsMonitor, currentThreadId, _requestProcessorsFactory, _antiFlooder, new ConditionCheck(_IsInWork))
        {
            ClientToken = ClientInfo
        };
        IServerConnectionInfo request;
        IRequestProcessor processor;
        try
        {
            request = requestHandler.ParseRequest(req, resp, out channelStatus, out reqProcParams, out errorObserver);
        }
        catch (Exception ex)
        {
            throw new GardalorException("Ошибка при получении запроса клиента.", ex);
        }

        // A null connection info or channel status ends processing without reporting anything
        // through errorObserver.
        if (request == null || channelStatus == null)
        {
            return;
        }

        #region Проверки для абстрактных RequestProcessor-ов

        string xGardalorRequestorType = req.Headers[UrlBuilder.XGardalorRequestorType];
        string xGardalorRequestorVersion = req.Headers[UrlBuilder.XGardalorRequestorVersion];

        // These checks apply only to audio-enabled channels. A missing or different type header
        // sets the wrong-version message. A version header that is present and differs from the
        // assembly name, ignoring case, replaces it with the wrong-type message. An absent version
        // header is not checked.
        if (channelStatus.IsAudioEnabled)
        {
            string incorretConfiguratorVersion = string.Empty;
            if (string.IsNullOrEmpty(xGardalorRequestorType) ||
                xGardalorRequestorType != ServerIdentity.GardalorAssemblyVersion.GardalorVersion)
            {
                incorretConfiguratorVersion = Localization.Strings.ServerLib.ServerWorker.ConfiguratorWrongVersion;
            }

            if (xGardalorRequestorVersion != null &&
                string.Compare(xGardalorRequestorVersion, ServerIdentity.GardalorAssemblyVersion.Name,
                    StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                incorretConfiguratorVersion = string.Format(
                    Localization.Strings.ServerLib.ServerWorker.WrongType,
                    TypeNameHelper.FitIntoDoubleQuotas(ServerIdentity.GardalorAssemblyVersion, xGardalorRequestorVersion),
                    TypeNameHelper.FitIntoDoubleQuotas(ServerIdentity.GardalorAssemblyVersion));
            }

            if (!string.IsNullOrEmpty(incorretConfiguratorVersion))
            {
                errorObserver.OnError(new ServerRequestErrorException(incorretConfiguratorVersion));
                return;
            }
        }

        // Both checks require FeatureFlags.IncorrectConfig. A licence error blocks only online
        // channels, while an incorrect-config state blocks every channel that does not ask to be
        // processed anyway.
        if (FeatureFlags.IncorrectConfig &&
            FeatureFlags.CurrentServerState == Gardalor.ServerStates.LicenceError &&
            channelStatus.IsOnline)
        {
            errorObserver.OnError(new ServerLicenseException(string.Empty));
            return;
        }

        if (FeatureFlags.IncorrectConfig &&
            FeatureFlags.CurrentServerState == Gardalor.ServerStates.IncorrectConfig &&
            !channelStatus.NeedToProcessRequestWithIncorrectConfigOnServer)
        {
            errorObserver.OnError(new ServerIncorrectConfigException(string.Empty));
            return;
        }

        try
        {
            // Recording channels need a user or a super-user login, and the super-user check runs
            // only when the user check fails. On rejection, the request's debug info is written to
            // the flood monitor.
            if (channelStatus.IsRecording
                && !_authenticator.AuthenticateUser(request.Auth)
                && !_authenticator.AuthenticateSuperUser(request.Auth))
            {
                _antiFlooder.WriteText(reqProcParams.RequestDebugInfo);
                errorObserver.OnError(new ServerNotAuthentificatedException(string.Empty));
                return;
            }

            // lock(this) is the same lock the Processor and ActiveWebProcessor getters take, so
            // readers wait until the processor has its logger and flood monitor.
            lock (this)
            {
                processor = _requestProcessorsFactory.ResolveWith<IServerConnectionInfo>(request, reqProcParams);
                _curRawRequestProcessor = processor;
                ActiveWebProcessor = _curRawRequestProcessor as WebRequestProcessor;
                processor.Logger2 = _logger;
                processor.SetAntiFlooder(_antiFlooder);
                NetworkThreadsMonitor.UpdateStatusOfThreadById(string.Format("Processing request ip: {0} type: {1}", processor.ProcessorName, processor), currentThreadId);
            }
        }
        catch (ServerRequestProcessorNotFoundException ex)
        {
            // The observer is told about the missing processor, and the rethrow carries the
            // exception on to the entry point's critical log.
            errorObserver.OnError(ex);
            throw;
        }
        try
        {
            // A non-null result rejects the request. Otherwise OnCompleted is signalled before
            // ProcessRequest runs. The finally disposes the processor on both paths and also when
            // either call throws.
            Exception validationException = processor.ValidateRequest(request);
            if (validationException != null)
            {
                errorObserver.OnError(validationException);
            }
            else
            {
                errorObserver.OnCompleted();

                processor.ProcessRequest(request);

                return;
            }
        }
        finally
        {
            processor.Dispose();
        }

        #endregion

    }

    #endregion

    IMcLogger ILogFormatter.Logger
    {
        get
        {
            return _logger;
        }
    }

    string ILogFormatter.GetFormattedLogStr(string info)
    {
        return info;
    }

    /// <summary>
    /// Waits up to timeout milliseconds for the worker thread and returns true if the thread has
    /// finished.
    /// </summary>
    internal bool JoinThread(int timeout)
    {
        return _workerThread.Join(timeout);
    }
}
