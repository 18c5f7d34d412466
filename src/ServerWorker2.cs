/*
 * Handles one client connection on its own background thread: Start launches Run, which passes the
 * context's request to HandleRequest and then closes the response, marks the worker stopped and
 * raises WorkerShutdown. HandleRequest builds a request through RequestReceiver and reports
 * rejections through the completion notifier: denied HTTP access, an old protocol version on busy
 * status, a license or configuration server state, or failed authentication. If none applies, it
 * creates a processor from the factory, validates the request and runs it. Processor creation and
 * the processor getters lock on the instance, while the stop flags use a separate lock object.
 * Each step's status goes to a thread monitor shared by all workers.
 */
using System;
using Gardalor;
using Gardalor.IO;
using Gardalor.ClientServer;
using System.Net;
using System.Linq;
using System.Threading;
using Gardalor.Config;
using Gardalor.RemoteProcessing;
using Gardalor.Services;
using Gardalor.Util;
using CommonTools;
using System.Net.Sockets;
using log4net.Appender;
using log4net;
using Gardalor;
using Gardalor.FramesProviding;
using Gardalor.RealTimeFrameProviding;
using Gardalor.ArchiveVideoProviding;

public class ServerWorker2 : ILogFormatter
{
  private readonly object _syncRoot;

  /// <summary>
  /// Set by Stop and cleared again by Run when the connection ends; it is read under _syncRoot even
  /// though it is volatile.
  /// </summary>
  private volatile bool _stopRequested;

  /// <summary>
  /// Becomes true only at the end of Run's cleanup, just before WorkerShutdown is raised.
  /// </summary>
  private volatile bool _stopped;

  private readonly System.Threading.Thread _thread;

  private readonly System.Guid _id;

  private readonly ClientContext _context;

  private readonly Gardalor.IMcLogger _logger;

  /// <summary>
  /// Assigned once per request in HandleRequest under lock(this), which is the same lock the
  /// CurrentProcessor getter takes.
  /// </summary>
  private IRequestHandler _currentProcessor;

  private RequestProcessorBase _activeProcessor;

  private readonly CallbackHandler _requestProcessorsFactory;

  private readonly AntiFlooder _antiFlooder;

  private readonly Gardalor.Config.IAuthorizator _authorizator;

  private readonly SecuritySettings _securitySettings;

  private readonly IRequestParameterValidator _externalProxyConnectionParametersChecker;

  private readonly IFeatureStatusProvider _multiServerDisabledFeaturesInfoProvider;

  private string _requestTag;

  public bool IsRunning
  {
    get
    {
      lock (_syncRoot)
      {
        return _stopRequested;
      }
    }
  }

  public bool IsStopped
  {
    get
    {
      lock (_syncRoot)
      {
        return _stopped;
      }
    }
  }

  public void Start()
  {
    _thread.Start();
  }

  /// <summary>
  /// Only sets the flag and never interrupts the thread; the worker notices it only where
  /// RequestReceiver queries IsStopRequested through the delegate it is given.
  /// </summary>
  public void Stop()
  {
    lock (_syncRoot)
    {
      _stopRequested = true;
    }
  }

  public System.Guid Id
  {
    get { return _id; }
  }

  public IRequestHandler CurrentProcessor
  {
    get
    {
      lock (this)
      {
        return _currentProcessor;
      }
    }
  }

  public RequestProcessorBase ActiveProcessor
  {
    get
    {
      lock (this)
      {
        return _activeProcessor;
      }
    }
    // Null assignments are ignored, so a processor that is not a RequestProcessorBase leaves the
    // earlier value in place.
    private set
    {
      if (value != null)
      {
        _activeProcessor = value;
      }
    }
  }

  /// <summary>
  /// Not locked; HandleRequest copies it into the receiver's Realm when the request starts, so
  /// later changes do not affect the current request.
  /// </summary>
  public string RequestTag
  {
    get
    {
      return _requestTag;
    }

    set
    {
      _requestTag = value;
    }
  }

  public ServerWorker2(
    System.Guid id,
    ClientContext context,
    string serverName,
    CallbackHandler requestProcessorsFactory,
    AntiFlooder antiFlooder,
    Gardalor.Config.IAuthorizator authorizator,
    SecuritySettings securitySettings,
    IRequestParameterValidator externalProxyConnectionParametersChecker,
    IFeatureStatusProvider multiServerDisabledFeaturesInfoProvider
  )
  {
    _syncRoot = new object();
    // Only the factory is checked here; the other dependencies are stored as given.
    if (requestProcessorsFactory == null)
    {
      throw new System.ArgumentNullException("requestProcessorsFactory");
    }

    _id = id;
    _context = context;
    // Background, so it does not keep the process alive; the name carries the request object's
    // hash code in hexadecimal.
    _thread = new System.Threading.Thread
      (Run) {
        IsBackground = true,
        Name = string.Format("Server Worker: {0:X}", context.Request.GetHashCode())
      };
    _logger = ErrorLogger.GetLogger(serverName);
    _requestProcessorsFactory = requestProcessorsFactory;
    _antiFlooder = antiFlooder;
    _authorizator = authorizator;
    _securitySettings = securitySettings;
    _externalProxyConnectionParametersChecker = externalProxyConnectionParametersChecker;
    _multiServerDisabledFeaturesInfoProvider = multiServerDisabledFeaturesInfoProvider;
  }

  public event System.EventHandler WorkerShutdown;

  private bool IsStopRequested()
  {
    lock (_syncRoot)
    {
      return _stopRequested;
    }
  }

  private void Run()
  {
    // The id is removed from the shared monitor in the outermost finally, so every exit path,
    // including the early return below, deregisters the thread.
    int threadId = NetworkThreadsMonitor.CreateThreadToStatisticsAndReturnThreadsId();
    NetworkThreadsMonitor.UpdateStatusOfThreadById(
      "Starting", threadId);
    try
    {    
      LogContextExtensions.LogDebugWithContext(
        this, "Новое соединение");

      if (_context == null)
      {
        try
        {
          LogContextExtensions.LogErrorWithContext
            (this, "В поток обработки клиентского запроса передан нулевой контекст.");
          // Returning here skips the response cleanup, the stopped flag and WorkerShutdown; only
          // the outer finally runs.
          return;
        }
        catch (System.Exception ex)
        {
          LogContextExtensions.LogExceptionWithContext
            (this, ex, "Ошибка при записи в лог.");
        }
      }
      if (_context != null)
      {
        IEndpointInfo request = _context.Request;
        if (request == null)
        {
          // Thrown outside the inner try, so it reaches the outer catch and the cleanup below does
          // not run.
          throw new Gardalor.ClientServer.WebServerException("Не удалось прочитать запрос клиента.");
        }
        IFileWriter response = _context.Response;
        try
        {
          HandleRequest(request, response, _context.NetworkType, threadId);
        }
        catch (System.Net.ProtocolViolationException ex)
        {
          LogContextExtensions.LogDebugWithContext
            (this, string.Format("{0} {1}", ex, "Ошибка при обработке запроса клиента : protocol violation exception."));
        }
        catch (System.Exception ex)
        {
          LogContextExtensions.LogExceptionWithContext
            (this, ex, "Ошибка при обработке запроса клиента.");
        }
        finally
        {
          NetworkThreadsMonitor.UpdateStatusOfThreadById(
            "Closing_response.OutputStream", threadId);
          // Cleanup runs in a fixed order: close the output stream, flush, then close the
          // response. The first two steps log their own failures, so a failed close still lets the
          // response be closed.
          try
          {
            try
            {
              response.OutputStream.Close();
            }
            catch (System.Exception ex1)
            {
              ErrorLogger.LogDebug ("dfkdfkmfgk " + ex1.Message);
            }
            NetworkThreadsMonitor.UpdateStatusOfThreadById(
              "Closing_response", threadId);
            try
            {
              response.Flush();
            }
            catch (System.Exception ex1)
            {
              ErrorLogger.LogDebug("dfkdsdfgfgfkmfgk " + ex1.Message);
            }
            NetworkThreadsMonitor.UpdateStatusOfThreadById(
              "Closing_response.Abort", threadId);
            response.Close();
          }
          catch (System.Exception ex)
          {
            LogContextExtensions.LogExceptionWithContext
              (this, ex, "Ошибка при закрытии соединения с клиентом.");
          }
          NetworkThreadsMonitor.UpdateStatusOfThreadById(
            "Closing_stopped", threadId);
          // The flags change before the event is raised, so a WorkerShutdown handler already sees
          // IsStopped as true.
          lock (_syncRoot)
          {
            _stopRequested = false;
            _stopped = true;
          }
          try
          {
            WorkerShutdown?.Invoke(this, new System.EventArgs());
          }
          catch (System.Exception ex)
          {
            LogContextExtensions.LogExceptionWithContext
              (this, ex, "Ошибка в обработчике события WorkerShutdown.");
          }
          LogContextExtensions.LogDebugWithContext(
            this, "Соединение закрыто.");
        }
      }
    }
    catch (System.Exception ex)
    {
      LogContextExtensions.LogExceptionWithContext(this, ex, "");
    }
    finally
    {
      NetworkThreadsMonitor.DeleteThreadFromStatisticsById(threadId);
    }
  }

  private void HandleRequest
    (IEndpointInfo requestInfo,
    IFileWriter response,
    Gardalor.ClientServer.NetworkType net,
    int threadId)
  {
    IUserHolder userHolder;
    IStatusInfo status;
    RequestCompletionNotifier notifier;
    // The stop signal wraps IsStopRequested, which lets the receiver query the flag set by Stop
    // under the same lock.
    var requestReceiver = new RequestReceiver
      (
        _context,
        NetworkThreadsMonitor,
        threadId,
        _requestProcessorsFactory,
        _antiFlooder,
        new IStopSignal(IsStopRequested)
      ) {
        Realm = RequestTag
      };

    IRequest request;
    try
    {
      request = requestReceiver.CreateRequest(requestInfo, response, net, out status, out userHolder, out notifier);
    }
    catch (System.Exception exc)
    {
      throw new Gardalor.GardalorException("Ошибка при получении запроса клиента.", exc);
    }
    // A missing request or status ends handling without sending an error through the notifier.
    if (request == null || status == null)
    {
      return;
    }
    if (_securitySettings.DenyHttpConnections
        && ShouldDenyHttpConnection(requestInfo))
    {
      notifier.OnError(
        new Gardalor.ClientServer.ServerHttpConnectionsDeniedException(
          _securitySettings.HttpDenyReason.ToString()));
      return;
    }

    var version = requestInfo.Headers[NetworkHelper.ProtocolVersionHeader];
    // On busy status, a missing version header or one below 1.12 is rejected; for example "1.11"
    // fails and "1.12" passes. A malformed header makes Version.Parse throw, and Run logs the
    // exception.
    if (status.IsBusy)
    {
      var wrongVersionMessage = string.Empty;
      if (string.IsNullOrEmpty(version))
        wrongVersionMessage = Localization.Strings.ServerLib.ServerWorker.ConfiguratorWrongVersion;
      else
      {
        var vc = System.Version.Parse(version);
        var v = System.Version.Parse("1.12");
        if (vc < v)
          wrongVersionMessage = Localization.Strings.ServerLib.ServerWorker.ConfiguratorWrongVersion;
      }
      if (!string.IsNullOrEmpty(wrongVersionMessage))
      {
        notifier.OnError(
          new Gardalor.ClientServer.ServerRequestErrorException(wrongVersionMessage));
        return;
      }
    }

    // The license and configuration checks apply only when the video server provider is available.
    // The license error applies only to requests that need a license, and the configuration error
    // is skipped for faulted status.
    if (VideoServerFacade.IsProviderAvailable
        && VideoServerFacade.ServerState == Gardalor.ServerStates.LicenceError
        && status.RequiresLicense)
    {
      notifier.OnError(
        new Gardalor.ClientServer.ServerLicenseException(string.Empty));
      return;
    }
    if (VideoServerFacade.IsProviderAvailable
        && VideoServerFacade.ServerState == Gardalor.ServerStates.IncorrectConfig
        && ! status.IsFaulted)
    {
      notifier.OnError(
        new Gardalor.ClientServer.ServerIncorrectConfigException(string.Empty));
      return;
    }

    try
    {
      if (RequestReceiver.ShouldRequireAuthentication(requestInfo, status))
      {
        // When the feature provider reports Active Directory as disabled, any user type other than
        // Normal or Cloud is refused before the authorizator is called.
        if (
          request.Credentials.UserType !=
            UserType.Normal &&
          request.Credentials.UserType !=
            Gardalor.UserType.Cloud &&
          _multiServerDisabledFeaturesInfoProvider
            .GetDisabledFeaturesInfo()
            .IsActiveDirectoryDisabled)
        {
          var message = "Active Directory authentication not supported";
          _antiFlooder.RegisterFailure(userHolder.HandlerName,
            string.Format("{0} : {1}", request.GetType().Name, message));
          Gardalor.ClientServer.ServerNotAuthentificatedException exc =
            new Gardalor.ClientServer.ServerNotAuthentificatedException(message);
          notifier.OnError(exc);
          return;
        }

        var authRes = _authorizator.AuthorizeUser(
          request.Credentials, userHolder.ClientAddress);
        // Only the two authorization-failure cases count against the anti-flooder; blocked users
        // and the connection limit are reported without registering a failure. Success stores the
        // user in the holder, and an unknown status throws, which Run logs.
        switch (authRes.Status)
        {
          case Gardalor.AuthStatus.AdAuthorizationFailed:
            _antiFlooder.RegisterFailure(userHolder.HandlerName,
              string.Format("{0} : AD auth failed", request.GetType().Name));
            notifier.OnError(
              new Gardalor.ClientServer.AdAuthenticationFailedException(string.Empty));
            break;
          case Gardalor.AuthStatus.AuthorizationFailed:
            _antiFlooder.RegisterFailure(userHolder.HandlerName,
              string.Format("{0} : auth failed", request.GetType().Name));
            notifier.OnError(
              new Gardalor.ClientServer.ServerNotAuthentificatedException(string.Empty));
            break;
          case Gardalor.AuthStatus.UserBlocked:
            notifier.OnError(new Gardalor.ClientServer.ServerUserBlockedException
              (Localization.Strings.ConfigStorage.Errors.UserBlocked));
            break;

          case Gardalor.AuthStatus.Success:
            userHolder.User = authRes.User;
            break;
          case Gardalor.AuthStatus.LimitConnectionsIsReached:
            notifier.OnError(new Gardalor.ClientServer.ServerConnectionsLimitReachedException
              (Localization.Strings.ConfigStorage.Errors.UserLimitExceeded));
            break;
          default:
            throw new System.ArgumentOutOfRangeException("AuthStatus");
        }

        if (authRes.Status != Gardalor.AuthStatus.Success)
        {
          return;
        }
      }

      // The processor and ActiveProcessor are set together under the lock the getters use, so a
      // reader never sees one without the other.
      lock (this)
      {
        var processor =
          _requestProcessorsFactory.CreateProcessor(request, userHolder);
        _currentProcessor = processor;
        ActiveProcessor = _currentProcessor as RequestProcessorBase;
        processor.Logger = _logger;
        processor.SetAntiFlooder(_antiFlooder);
        NetworkThreadsMonitor.UpdateStatusOfThreadById
          (string.Format("Processing request ip: {0} type: {1}", processor.HandlerName, processor), threadId);
      }
    }
    catch (Gardalor.ClientServer.ServerRequestProcessorNotFoundException error)
    {
      notifier.OnError(error);
      throw;
    }

    try
    {
      // ValidateRequest returns an exception instead of throwing. Null means the request is valid,
      // so the notifier is told the request recovered and processing starts.
      var exception = _currentProcessor.ValidateRequest(request);
      if (exception == null)
      {
        notifier.OnRecovered();
        _currentProcessor.ProcessRequest(request);
      }
      else
      {
        notifier.OnError(exception);
      }
    }
    finally
    {
      // The processor is disposed whether validation fails, processing throws or processing
      // completes.
      _currentProcessor.Dispose();
    }
  }

  /// <summary>
  /// Returns true only for a non-local request that carries a ClientType header, does not come from
  /// a trusted proxy, and whose ClientType is not Server in a case-insensitive comparison. For
  /// example, a remote "server" header gives false, and any other value from an untrusted remote
  /// host gives true.
  /// </summary>
  private bool ShouldDenyHttpConnection(IEndpointInfo request)
  {
    if (request.IsLocal)
    {
      return false;
    }

    var clientType = request.Headers["ClientType"];
    if (clientType == null)
    {
      return false;
    }

    if (_externalProxyConnectionParametersChecker.IsTrustedProxy(request.RemoteEndPoint))
    {
      return false;
    }

    var stringComparison = System.StringComparison.InvariantCultureIgnoreCase;
    if (string.Equals(clientType, Gardalor.ClientServer.ClientType.Server.ToString(), stringComparison))
    {
      return false;
    }

    return true;
  }

  Gardalor.IMcLogger ILogFormatter.
    Logger
  {
    get { return _logger; }
  }

  string ILogFormatter
    .GetFormattedLogStr(string info)
  {
    // Returns the text unchanged, so context log messages carry no extra worker details.
    return info;
  }

  /// <summary>
  /// Returns true if the thread ended within the timeout, or false if it was still running.
  /// </summary>
  internal bool JoinWorker(int millisecondsTimeout)
  {
    return _thread.Join(millisecondsTimeout);
  }

  /// <summary>
  /// Static and shared by every worker, so thread ids and statuses from all connections appear in
  /// one monitor.
  /// </summary>
  public static Gardalor.Util.ThreadsMonitor NetworkThreadsMonitor =
    new Gardalor.Util.ThreadsMonitor("NetworkServerWorker");
}
