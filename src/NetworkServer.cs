/*
 * Runs an HTTP listener on its own background thread, accepts client connections in a loop, checks
 * each one against the anti-flood ban list and hands the rest to NetworkServerHost, which runs a
 * worker for each connection. TryStart builds the listener, launches the thread and polls until
 * the thread reports it has started or 30 seconds pass. Stop sets the stop flag under _syncRoot
 * and queues a loopback POST to the plain HTTP port, which wakes the blocking GetContext so the
 * loop can see the flag. When the loop ends, the thread's finally block stops the listener, stops
 * all workers through the host, aborts the listener, marks the server stopped and clears the stop
 * request so the server can be started again. RequestHandlerFactory must be set before the first
 * client is accepted.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.IO;
using System.Diagnostics;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Logging;

/// <summary>
/// Implements ILogFormatter by exposing the per-server logger and returning log text unchanged; the
/// instance is passed as context to each LogContextExtensions call below.
/// </summary>
public class NetworkServer : ILogFormatter
{
    /// <summary>
    /// Set by Stop, read by the accept loop through IsStopRequested, and reset to false by the
    /// listener thread as it exits; TryStart reads it to decide whether a live thread may be
    /// replaced.
    /// </summary>
    private volatile bool _stopRequested = false;

    /// <summary>
    /// Указывает, что сервер успешно остановился.
    /// </summary>
    private volatile bool _stopped = false;

    /// <summary>
    /// Written by the listener thread and polled by TryStart; TryStart resets it before each new
    /// thread so an earlier start cannot satisfy the wait.
    /// </summary>
    private bool _isStarted;

    /// <summary>
    /// Запрашиваем остановку сервера.
    /// </summary>
    public bool IsStopRequested
    {
        get
        {
            // Reads take the same lock that Stop and the listener thread's finally block use to
            // write the flags.
            lock (_syncRoot)
                return _stopRequested;
        }
    }

    /// <summary>
    /// Возвращает true, если сервер успешно остановился.
    /// </summary>
    public bool IsStopped
    {
        get
        {
            lock (_syncRoot)
                return _stopped;
        }
    }

    /// <summary>
    /// Запускает сетевой сервер
    /// </summary>
    public bool TryStart()
    {
        // A live thread with no pending stop means the server is already running, so the method
        // returns false rather than start a second listener; after a stop request it joins the old
        // thread first.
        if (_listenerThread != null && _listenerThread.IsAlive)
        {
            if (!_stopRequested)
                return false;
            // The previous listener thread has been asked to stop; wait for it to finish
            // before starting a new one.
            _listenerThread.Join();
        }

        // Each start gets a fresh listener; the listener thread may replace it again if opening
        // the SSL port fails.
        _listener = new HttpListener();
        _isStarted = false;
        lock (_syncRoot)
            _stopped = false;

        // Background thread, so it does not keep the process alive on its own.
        _listenerThread = new Thread(NetworkServerBody) { IsBackground = true, Name = "ListenerThread" };
        _listenerThread.Start();

        // Ожидаем запуска потока в течении 30 секунд. Если не запустится - возвращаем false.
        var sw = Stopwatch.StartNew();
        // Polls every 5 ms; for example, if the thread sets _isStarted after 12 ms, a check at
        // about 15 ms returns true. After 30 000 ms it returns false, but the thread is left
        // running.
        while (true)
        {
            if (_isStarted)
            {
                sw.Stop();
                return true;
            }
            else if (sw.ElapsedMilliseconds > 30 * 1000)
            {                
                return false;
            }
            Thread.Sleep(5);
        }
    }

    /// <summary>
    /// Запрашивает остановку сервера. Сервер может остановиться не мгновенно, а в течении нескольких секунд.
    /// Для контроля ожидания остановки можно использовать свойство <see cref="IsStopped"/>.
    /// </summary>
    public void Stop()
    {
        lock (_syncRoot)
            _stopRequested = true;
        // The queued work item posts to the local port, so the blocking GetContext returns and the
        // loop rechecks the flag.
        ThreadPool.QueueUserWorkItem(SendStopRequest);
    }

    /// <summary>
    /// Ожидает остановки сервера. 
    /// </summary>
    /// <param name="millisecondsTimeout">Неотрицательный целочисленный параметр, указывающий время ожидания в миллисекундах 
    /// или нуль, чтобы определить, призошел ли таймаут и нужно закончить ожидание.</param>
    public bool WaitForStop(int millisecondsTimeout) 
    {
        // Returns false when there is no thread. The reference is cleared even when Join times
        // out, so a later TryStart sees no running thread.
        bool d = false;
        if (_listenerThread != null)
        {
            d = _listenerThread.Join(millisecondsTimeout);
            _listenerThread = null;
        }
        return d;
    }

    /// <summary>
    /// Возвращает подключение с указанным id, либо NULL если в данный момент клиент не подключен к серверу или данный сервер не управляет 
    /// подключением клиента.
    /// </summary>
    public static ServerWorker2 GetClientSession(Guid id)
    {
        // Sessions are tracked by the NetworkServerHost singleton, not by this instance.
        return NetworkServerHost.Instance.GetClientSession(id);
    }

    public static Dictionary<Guid, ServerWorker2> GetClientSessions()
    {
        return NetworkServerHost.Instance.GetClientSessions();
    }

    IMcLogger ILogFormatter.Logger
    {
        get { return _logger; }
    }

    public CallbackHandler RequestHandlerFactory
    {
        get { return _requestHandlerFactory; }
        set { _requestHandlerFactory = value; }
    }

    public string InstanceName
    {
        get { return _instanceName; }
        set { _instanceName = value; }
    }

    private readonly object _syncRoot = new object();
    private readonly int _port;
    private readonly int _sslPort;
    private readonly AntiFlooder _antiFlooder = new AntiFlooder();
    private Thread _listenerThread;
    private readonly IMcLogger _logger;
    private HttpListener _listener;
    private readonly string _serverName;
    private readonly IAuthorizator _authorizator;
    private readonly IRequestParameterValidator _externalProxyConnectionParametersChecker;        // To check external proxy connection parameters
    private SecuritySettings _securitySettings;
    private CallbackHandler _requestHandlerFactory;
    private string _instanceName;
    /// <summary>
    /// Провайдер информации об отключенных функциях многосерверности.
    /// </summary>
    private readonly IFeatureStatusProvider _multiServerDisabledFeaturesInfoProvider;

    /// <summary>
    /// Passes sslPort 0, which means no HTTPS prefix is added because the body requires _sslPort
    /// &gt; 0.
    /// </summary>
    public NetworkServer(int port, string serverName, IAuthorizator authorizator, 
                           IRequestParameterValidator externalProxyConnectionParametersChecker, IFeatureStatusProvider multiServerDisabledFeaturesInfoProvider) 
        : this(port, 0, serverName, authorizator, externalProxyConnectionParametersChecker, multiServerDisabledFeaturesInfoProvider) { }

    public NetworkServer(int port, int sslPort, string serverName, IAuthorizator authorizator, 
                           IRequestParameterValidator externalProxyConnectionParametersChecker, IFeatureStatusProvider multiServerDisabledFeaturesInfoProvider)
    {
        _port = port;
        _sslPort = sslPort;
        _serverName = serverName;
        _authorizator = authorizator;
        _externalProxyConnectionParametersChecker = externalProxyConnectionParametersChecker;
        _multiServerDisabledFeaturesInfoProvider = multiServerDisabledFeaturesInfoProvider;
        _logger = ErrorLogger.GetLogger(serverName);
        // SSL starts disabled. The SslEnabled setter replaces the whole settings object, and each
        // accepted connection receives the object current at that moment.
        _securitySettings = new SecuritySettings(false, _sslPort);
    }

    public bool SslEnabled
    {
        get { return _securitySettings.SslEnabled; }
        set
        {
            _securitySettings = new SecuritySettings(value, _sslPort);
        }
    }

    private void NetworkServerBody()
    {
        try
        {
            try
            {
                _listener.Prefixes.Add($"http://*:{_port}/");
                // HTTPS is attempted only for a positive SSL port and not on Mono.
                if (_sslPort > 0 && !PlatformDetector.IsMono())
                {
                    try
                    {
                        _listener.Prefixes.Add($"https://*:{_sslPort}/");
                        _listener.Start();
                    }
                    catch (Exception e)
                    {
                        LogContextExtensions.LogExceptionWithContext(this, e, "Не удалось открыть SSL порт. Пытаемся запустить без SSL.");
                        ErrorLogger.MainLogger.LogInfo("Не удалось открыть SSL порт. Пытаемся запустить без SSL.");

                        // Start failed with both prefixes, so a new listener is built with only
                        // the HTTP prefix and started again.
                        _listener = new HttpListener();
                        _listener.Prefixes.Add($"http://*:{_port}/");
                        _listener.Start();
                    }
                }
                else
                    _listener.Start();

                // Lets TryStart return true; it is set only after Start succeeded.
                _isStarted = true;
                LogContextExtensions.LogInfoWithContext(this, "Запущен сервер.");

                // Read once per start, so a change to AppEnvironment.DisableAntiFlood takes effect
                // only on the next start.
                bool checkAntiFlood = !AppEnvironment.DisableAntiFlood;
                var initTickCount = Environment.TickCount;
                var unusedLocalSettingsRefreshTimeoutMs = 60 * 1000;
                // The outer loop re-enters the inner one after an exception is logged, so a
                // failure on one connection does not end accepting.
                while (!IsStopRequested)
                {
                    try
                    {
                        while (!IsStopRequested)
                        {
                            // Blocks until a request arrives; after Stop, the loopback request
                            // from SendStopRequest is what wakes it.
                            HttpListenerContext context = _listener.GetContext();
                            var httpRequest = new HttpRequestAdapter(context.Request);
                            var httpResponse = new HttpResponseAdapter(context.Response);
                            var clientChannel = new ClientConnection(httpRequest, httpResponse, NetworkType.Http);
                            LogContextExtensions.LogDebugWithContext(this, $"Принят клиент {clientChannel.Request.RemoteEndPoint} (код клиента {clientChannel.Request.GetHashCode():X})");

                            var remoteEp = clientChannel.Request.RemoteEndPoint;
                            if (checkAntiFlood)
                            {
                                // A null endpoint or address skips the ban check and the
                                // connection is processed.
                                if (remoteEp?.Address != null && _antiFlooder.IsBanned(remoteEp.Address.ToString()))
                                {
                                    _antiFloodLimiter.LogInfo($"AntiFlood {remoteEp.Address}", "Connection was rejected. Reason: banned IP.", false);
                                    try
                                    {
                                        clientChannel.Response.Close();
                                    }
                                    catch (Exception e)
                                    {
                                        ErrorLogger.LogException(e, "ifdkgkdfgmfgdkfd");
                                    }
                                    // A banned client gets its response closed and is never handed
                                    // to a worker.
                                    continue;
                                }
                            }

                            // Checked after accepting, so the stop request's own connection, or
                            // any that arrives after Stop, is not handed to a worker; return runs
                            // the finally block.
                            if (IsStopRequested)
                                return;

                            // The exception is caught by the general handler below and logged, and
                            // accepting continues.
                            if (RequestHandlerFactory == null)
                                throw new GardalorException("Фабрика обработчиков запросов не был задан до начала работы network сервера.");
                            NetworkServerHost.Instance.StartNetworkWorker(_serverName, clientChannel, RequestHandlerFactory, 
                                _antiFlooder, _authorizator, _securitySettings, _externalProxyConnectionParametersChecker, _multiServerDisabledFeaturesInfoProvider, InstanceName);

                            // Runs only when a connection is accepted; about every 60 000 ms, as
                            // judged by FrameRateLimits.CheckInterval against initTickCount, it
                            // logs the network thread monitor state.
                            if (FrameRateLimits.CheckInterval(ref initTickCount, unusedLocalSettingsRefreshTimeoutMs))
                                ErrorLogger.GetLogger("ThreadsMonitor").LogInfo(ServerWorker2.NetworkThreadsMonitor.GetDebugString());
                        }
                    }
                    catch (OutOfMemoryException ex)
                    {
                        // Out of memory is not retried: the problem is reported and the process
                        // exits with code 1.
                        ErrorLogger.LogException(ex, "Сбрасываем сервер.");
                        ServerProblemReporter.Report(ServerProblems.OutOfMemory);
                        ProcessExitController.Exit(1);
                    }
                    catch (Exception ex)
                    {
                        LogContextExtensions.LogExceptionWithContext(this, ex, "Ошибка в NetworkServer.");
                    }
                }
            }
            catch (HttpListenerException ex)
            {
                // Inner-loop errors are caught inside, so this handler sees only setup failures
                // such as adding prefixes or Start.
                Console.WriteLine("%%% Ошибка: порт приложения уже занят.");
                LogContextExtensions.LogExceptionWithContext(this, ex, $"Ошибка: возможно порт приложения уже занят. WinError code: {ex.ErrorCode}");
                ServerProblemReporter.Report(ServerProblems.PortAlreadyUsed);
                _isStarted = true; // TryStart запустится в течении 30s и зависнет на _isStarted
            }
            catch (Exception ex)
            {
                LogContextExtensions.LogExceptionWithContext(this, ex, "Ошибка при запуске NetworkServer.");
                // Any other setup failure writes the not-started flag file and then exits the
                // process with code 1.
                WriteNotStartedFile();
                ProcessExitController.Exit(1);
            }
            finally
            {
                try
                {
                    // Stop is called only while listening, because setup may have failed before
                    // Start.
                    if (_listener.IsListening)
                        _listener.Stop();
                    LogContextExtensions.LogInfoWithContext(this, "Остановлен прием клиентских запросов.");
                }
                catch (Exception ex)
                {
                    LogContextExtensions.LogExceptionWithContext(this, ex, "Ошибка отключении приема клиентских запросов.");
                }

                // Заставляем остановится NetworkWorker-ы. 
                NetworkServerHost.Instance.StopAllWorkers();

                try
                {
                    // Обязательно добавлять ‘using’ при создании HttpListenerResponse. 
                    // В противном случае вызывается Stop, но после завершения процесса порт остается занятым 
                    // и до перезагрузки системы не освобождается.
                    _listener.Abort();
                    LogContextExtensions.LogInfoWithContext(this, "Остановлен сервер.");
                }
                catch (Exception ex)
                {
                    LogContextExtensions.LogExceptionWithContext(this, ex, "Ошибка при остановке сервера.");
                }

                // Clearing _stopRequested under the lock lets TryStart start a new thread whose
                // loop is not stopped at once.
                lock (_syncRoot)
                {
                    _stopped = true;
                    _stopRequested = false;
                }
            }
        }
        catch (Exception ex)
        {
            // Catches anything escaping the finally block, so the thread never ends with an
            // unhandled exception.
            LogContextExtensions.LogExceptionWithContext(this, ex, "");
        }
    }

    private void WriteNotStartedFile()
    {
        LogContextExtensions.LogInfoWithContext(this, "write network server doesn't started file!");

        // An existing flag file is left as is, so it is written only once.
        if (TransactionalFile.Exists(ConfigPaths.NetworkServerNotStartedFlagFile))
            return;

        using (var memStream = new MemoryStream())
        {
            // Disposing the writer flushes "1" and a newline into memStream; ToArray still works
            // after the stream is closed.
            using (var writer = new StreamWriter(memStream))
                writer.WriteLine("1");
            TransactionalFile.WriteAllBytes(ConfigPaths.NetworkServerNotStartedFlagFile, memStream.ToArray());
        }
    }

    string ILogFormatter.GetFormattedLogStr(string info)
    {
        return info;
    }

    /// <summary>
    /// Static, so all server instances share one limiter for ban messages.
    /// </summary>
    private static readonly FloodLimiter _antiFloodLimiter = new FloodLimiter("AntiFlood", 60 * 1000, writeInLog: false);
    private void SendStopRequest(object state)
    {
        try
        {
            // Always targets the plain HTTP port on loopback, even when SSL is enabled.
            string prefix = $"http://127.0.0.1:{_port}";
            byte[] requestBytes = new byte[] { 1 };  // Код запроса на завершение работы сервера

            var request = (HttpWebRequest)WebRequest.Create(prefix);
            request.Method = "POST";
            request.ContentLength = requestBytes.Length;
            request.Timeout = 60 * 1000;
            request.ReadWriteTimeout = 60 * 1000;
            // No proxy, so the request goes straight to the local listener.
            request.Proxy = null;
            // Only the body is written; the response is never read.
            Stream stream = request.GetRequestStream();
            try
            {
                stream.Write(requestBytes, 0, requestBytes.Length);
            }
            finally
            {
                stream.Close();
            }
        }
        catch (WebException)
        {
            // A WebException is treated as the expected outcome of shutting the server down and
            // logged at debug level only.
            LogContextExtensions.LogDebugWithContext(this, "WebException. Успешно удалось остановить сервер.");
        }
        catch (Exception ex)
        {
            LogContextExtensions.LogDebugExceptionWithContext(this, ex, "Ошибка при остановке сетевого сервера.");
        }
    }
}
