/*
 * Accepts client HTTP requests on a background thread and hands each connection to
 * NetworkWorkerManager. Each connection goes out with the handler factory, authorizer, security
 * settings and an anti-flood list shared with the workers. StartListener creates a new
 * HttpListener and thread, then polls until the thread reports the listener started or 30 seconds
 * pass. RequestStop sets the abort flag and sends a one-byte POST to the local port so that the
 * blocking GetContext returns and the loop sees the flag. When the loop ends, the thread stops the
 * listener and all workers, then marks the server done under a shared lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;

/// <summary>
/// Web-сервер приёма клиентских запросов.
/// </summary>
public class HttpNetworkServer : ILogFormatter
{
    private readonly IAuthorizator _authorizator;
    private readonly IQueryParameterMatcher _externalProxyConnectionParametersChecker;
    private readonly IFeatureStatusService _multiServerDisabledFeaturesInfoProvider;
    /// <summary>
    /// Both flags are read and written under _streamedRequestProcessorsByIdLock by the public
    /// properties, RequestStop and the listener thread's cleanup.
    /// </summary>
    private volatile bool _abort;
    private volatile bool _done;
    /// <summary>
    /// Start handshake: the listener thread sets this once Start succeeds, or once a busy port has
    /// been recorded, and StartListener polls it. In the busy-port case StartListener also returns
    /// true, and the problem is reported through ServerProblemsStore.
    /// </summary>
    private bool _firstRun;
    private readonly int _port;
    private readonly int _sslPort;
    private Thread _thread;
    private readonly IMcLogger _logger;
    private HttpListener _httpListener;
    private IRequestProcessor _handlerFactory;
    private string _authorizatorInfo;

    private readonly object _streamedRequestProcessorsByIdLock = new object();

    /// <summary>
    /// Holds banned addresses. It is checked here before a connection is handed on and is also
    /// passed to every worker.
    /// </summary>
    private readonly FloodGuard _antiFloodWorkables = new FloodGuard();
    private readonly string _finalServerName;

    private SecuritySettings _sslAvailability;

    private static readonly ThrottledLogger _BannedLog = new ThrottledLogger("AntiFlood", 60000, false);

    public bool IsStopRequested
    {
        get
        {
            lock (_streamedRequestProcessorsByIdLock)
            {
                return _abort;
            }
        }
    }

    public bool IsStopped
    {
        get
        {
            lock (_streamedRequestProcessorsByIdLock)
            {
                return _done;
            }
        }
    }

    public IRequestProcessor HandlerFactory
    {
        get
        {
            return _handlerFactory;
        }
        set
        {
            _handlerFactory = value;
        }
    }

    public string AuthorizatorInfo
    {
        get
        {
            return _authorizatorInfo;
        }
        set
        {
            _authorizatorInfo = value;
        }
    }

    IMcLogger ILogFormatter.Logger
    {
        get
        {
            return _logger;
        }
    }

    /// <summary>
    /// With an SSL port of 0, only the plain HTTP prefix is registered.
    /// </summary>
    public HttpNetworkServer(int port, string serverName, IAuthorizator authorizator, IQueryParameterMatcher externalProxyConnectionParametersChecker, IFeatureStatusService multiServerDisabledFeaturesInfoProvider) : this(port, 0, serverName, authorizator, externalProxyConnectionParametersChecker, multiServerDisabledFeaturesInfoProvider)
    {

    }

    public HttpNetworkServer(int port, int sslPort, string serverName, IAuthorizator authorizator, IQueryParameterMatcher externalProxyConnectionParametersChecker, IFeatureStatusService multiServerDisabledFeaturesInfoProvider)
    {
        _port = port;
        _sslPort = sslPort;
        _finalServerName = serverName;
        _authorizator = authorizator;
        _externalProxyConnectionParametersChecker = externalProxyConnectionParametersChecker;
        _multiServerDisabledFeaturesInfoProvider = multiServerDisabledFeaturesInfoProvider;
        _logger = LogHost.GetLogger2(serverName);
        // Security starts disabled. AuthRequired later replaces the settings while keeping the
        // same SSL port.
        _sslAvailability = new SecuritySettings(false, _sslPort);
    }

    public bool AuthRequired
    {
        set
        {
            // Each assignment builds a new SecuritySettings with the current SSL port, and
            // connections started afterwards are given that object.
            _sslAvailability = new SecuritySettings(value, _sslPort);
        }

        get
        {
            return _sslAvailability.IsEnabled;
        }
    }

    public static ClientConnectionWorker GetClientSession(Guid id)
    {
        return NetworkWorkerManager.Instance.FindWorker(id);
    }

    public static Dictionary<Guid, ClientConnectionWorker> GetClientSessions()
    {
        return NetworkWorkerManager.Instance.GetAllWorkers();
    }

    private void ListenerThreadProc()
    {
        try
        {
            try
            {
                try
                {
                    // Listens on every host name for the plain port. The https prefix is added
                    // only when an SSL port is set and EnvironmentHelper.IsGuardEnabled returns
                    // false.
                    _httpListener.Prefixes.Add(String.Format("http://*:{0}/", _port));
                    if (_sslPort > 0 && !EnvironmentHelper.IsGuardEnabled())
                    {
                        try
                        {
                            _httpListener.Prefixes.Add(String.Format("https://*:{0}/", _sslPort));
                            _httpListener.Start();
                        }
                        catch (Exception ex)
                        {
                            // If adding the https prefix or starting fails, a new listener bound
                            // only to the plain port replaces the old one, so the server still
                            // runs over HTTP.
                            this.LogException(ex, "Failed to open the SSL port.We are trying to run without SSL.");
                            LogHost.ApplicationLogger.LogInfo("Failed to open the SSL port.We are trying to run without SSL.");

                            _httpListener = new HttpListener();
                            _httpListener.Prefixes.Add("http://*:" + _port + "/");
                            _httpListener.Start();
                        }
                    }
                    else
                    {
                        _httpListener.Start();
                    }

                    _firstRun = true;

                    this.LogInfo("The server is running.");

                    // Banned addresses are rejected only while the trial has not expired.
                    var notDebug = !AppEnvironment.IsTrialExpired;
                    var lastTime = Environment.TickCount;
                    int timeout = 60 * 1000;

                    // The outer loop restarts the accept loop after any exception other than out
                    // of memory, so one failing connection does not stop the server.
                    while (!IsStopRequested)
                    {
                        try
                        {
                            while (!IsStopRequested)
                            {
                                //ожидание входных запросов
                                HttpListenerContext context = _httpListener.GetContext();

                                // Wraps the listener's request and response so the connection
                                // travels as a generic NetworkContext of type Http.
                                HttpRequestAdapter reader = new HttpRequestAdapter(context.Request);
                                HttpResponseAdapter writer = new HttpResponseAdapter(context.Response);
                                NetworkContext client = new NetworkContext(reader, writer, NetworkType.Http);

                                this.LogDebug(string.Format(
                                    "Accepted client {0} (Customer Code {1:X})",
                                    client.Request.GetEndPoint(), client.Request.GetHashCode()));
                                var clientEndPoint = client.Request.GetEndPoint();

                                // Отсекаем заблокированные адреса
                                if (notDebug && clientEndPoint != null && clientEndPoint.Address != null)
                                {
                                    if (_antiFloodWorkables.HasValue(clientEndPoint.Address.ToString()))
                                    {
                                        _BannedLog.LogInfoThrottled(string.Format("AntiFlood {0}", clientEndPoint.Address), "Connection was rejected. Reason: banned IP.", false);
                                        try
                                        {
                                            // A banned client is answered with Reconnect and never
                                            // handed to a worker. Errors here are only logged, so
                                            // the accept loop continues.
                                            client.Response.Reconnect();
                                        }
                                        catch (Exception ex)
                                        {
                                            LogHost.LogException(ex, "ifdkgkdfgmfgdkfd");
                                        }
                                        continue;
                                    }
                                }

                                // After a stop request, GetContext returns for RequestStop's
                                // wake-up POST. Returning here keeps that request from ever
                                // reaching a worker.
                                if (IsStopRequested)
                                {
                                    return;
                                }

                                string finalServerName;

                                finalServerName = _finalServerName;

                                // Checked for every connection. The throw lands in the general
                                // catch below, which logs it and resumes accepting.
                                if (HandlerFactory == null)
                                {
                                    throw new GardalorException("Requering handler factory was not set before the server's Network starts.");
                                }
                                NetworkWorkerManager.Instance.StartNetworkWorker(
                                    finalServerName, 
                                    client, 
                                    HandlerFactory, 
                                    _antiFloodWorkables, 
                                    _authorizator, 
                                    _sslAvailability, 
                                    _externalProxyConnectionParametersChecker, 
                                    _multiServerDisabledFeaturesInfoProvider, AuthorizatorInfo);

                                if (DateTimeExtensions2.ResetTickIfExpired(ref lastTime, timeout))
                                {
                                    var threadsMonitor = LogHost.GetLogger2("ThreadsMonitor");
                                    threadsMonitor.LogInfo(ClientConnectionWorker.NetworkThreadsMonitor.GetDebugString());
                                }
                            }
                        }
                        catch (OutOfMemoryException ex)
                        {
                            // Out of memory is treated as fatal: the problem is recorded and the
                            // process ends through CollectGarbageAndExit.
                            LogHost.LogException(ex, "Reset the server.");

                            ServerProblemsStore.Inject(ServerProblems.OutOfMemory);
                            Gardalor.Util.ProcessHelper.CollectGarbageAndExit(1);
                        }
                        catch (Exception ex)
                        {
                            this.LogException(ex, "Error in NetWorkServer.");
                        }
                    }
                }
                catch (HttpListenerException ex)
                {
                    // Most certainly the port is busy
                    Console.WriteLine("%%% Error: The application port is already busy.");
                    // An HttpListenerException from adding prefixes or starting is treated as a
                    // busy port. _firstRun is still set so that StartListener stops waiting.
                    this.LogException(ex, string.Format("Error: The port of the application is already busy.WINERROR CODE: {0}", ex.ErrorCode));

                    ServerProblemsStore.Inject(ServerProblems.PortAlreadyUsed);
                    _firstRun = true;
                }
                catch (Exception ex)
                {
                    // Any other startup failure writes the problem marker file and ends the
                    // process.
                    this.LogException(ex, "Error starting NetworkServer.");
                    LogServerNotStarted();
                    Gardalor.Util.ProcessHelper.CollectGarbageAndExit(1);
                }
            }
            finally
            {
                try
                {
                    // Cleanup runs in this order: stop accepting, stop all workers, abort the
                    // listener, and only then mark the server done.
                    if (_httpListener.IsListening)
                    {
                        _httpListener.Stop();
                    }
                    this.LogInfo("Stopped receiving client requests.");
                }
                catch (Exception ex)
                {
                    this.LogException(ex, "Error disconnecting client requests.");
                }

                NetworkWorkerManager.Instance.StopAllWorkers();

                try
                {
                    _httpListener.Abort();
                    this.LogInfo("Stopped server.");
                }
                catch (Exception ex)
                {
                    this.LogException(ex, "Error stopping the server.");
                }

                lock (_streamedRequestProcessorsByIdLock)
                {
                    // _done is set and _abort is cleared together under the lock. When IsStopped
                    // becomes true, the flags are already ready for another StartListener.
                    _done = true;
                    _abort = false;
                }
            }
        }
        catch (Exception ex)
        {
            this.LogException(ex, "");
        }
    }

    public bool StartListener()
    {
        // A stopping thread may still be alive here. It is joined first, then the new thread and
        // the new listener replace the references to it.
        if (_thread == null || !_thread.IsAlive || _abort)
        {
            if (_thread != null && _thread.IsAlive)
            {
                // Join has no time limit, so StartListener blocks until the old thread's cleanup
                // has finished.
                _thread.Join();
            }

            // Each start uses a new HttpListener because the previous thread aborted the old one.
            _httpListener = new HttpListener();

            // Cleared before the thread starts, so the poll below reacts only to this thread's
            // signal.
            _firstRun = false;
            lock (_streamedRequestProcessorsByIdLock)
            {
                _done = false;
            }

            _thread = new Thread(ListenerThreadProc) { IsBackground = true, Name = "ListenerThread" };
            _thread.Start();

            // Polls every 5 ms. It returns true once _firstRun is set, or false after 30 seconds
            // while the thread keeps running.
            var sw = Stopwatch.StartNew();
            while (true)
            {
                if (_firstRun)
                {
                    sw.Stop();
                    return true;
                }
                const long maxWaitServerStartMilliseconds = 30 * 1000;
                if (sw.ElapsedMilliseconds > maxWaitServerStartMilliseconds)
                {
                    return false;
                }

                Thread.Sleep(5);
            }
        }
        return false;
    }

    public bool WaitForShutdown(int timeout)
    {
        bool result = false;
        if (_thread != null)
        {
            // Returns whether the thread ended within timeout milliseconds. The reference is
            // dropped either way, and the result is false if no thread was ever started.
            result = _thread.Join(timeout);
            _thread = null;
        }
        return result;
    }
    
    private void LogServerNotStarted()
    {
        this.LogInfo("write network server doesn't started file!");
        // The marker is written only once; an existing file is left untouched.
        if (AtomicFile.FileExists(MacroscopPaths.NetworkInitProblemsDetectorFilePath))
        {
            return;
        }

        using (var memoryStream = new MemoryStream())
        {
            using (var streamWriter = new StreamWriter(memoryStream))
            {
                streamWriter.WriteLine(1);
            }
            // Disposing the StreamWriter flushes the text into the MemoryStream, and ToArray still
            // works on the closed stream.
            AtomicFile.WriteFile(MacroscopPaths.NetworkInitProblemsDetectorFilePath, memoryStream.ToArray());
        }
    }
    
    public void RequestStop()
    {
        lock (_streamedRequestProcessorsByIdLock)
        {
            _abort = true;
        }

        // The wake-up POST is sent from a pool thread to the loopback address on the plain port,
        // so RequestStop returns without waiting. The POST only unblocks GetContext.
        ThreadPool.QueueUserWorkItem(delegate
        {
            try
            {
                string serverAddress = String.Format("http://{0}:{1}", "127.0.0.1", _port);
                byte[] reqData = new byte[] { 0x01 };
                var webRequest = (HttpWebRequest)WebRequest.Create(
                    serverAddress);
                webRequest.Method = "POST";
                webRequest.ContentLength = reqData.Length;
                webRequest.Timeout = 60 * 1000;
                webRequest.ReadWriteTimeout = 60 * 1000;
                webRequest.Proxy = null;
                var outputStream = webRequest.GetRequestStream();
                try
                {
                    outputStream.Write(reqData, 0, reqData.Length);
                }
                finally
                {
                    outputStream.Close();
                }
            }
            catch (WebException)
            {
                // The listener may close without answering, and the resulting WebException is
                // logged as a successful stop.
                this.LogDebug("WebException.Successfully managed to stop the server.");
            }
            catch (Exception ex)
            {
                this.LogDebugException(ex, "Error stopping a network server.");
            }
        });
    }

    string ILogFormatter.GetFormattedLogStr(string info)
    {
        // Log text is passed through unchanged.
        return info;
    }
}
