/*
 * Runs an HttpListener on a dedicated background thread and hands each accepted request to a new
 * ServerWorker2. Each worker is registered in a process-wide dictionary keyed by request id until
 * it raises WorkerShutdown. Start spins up the thread and waits until the listener is open. Stop
 * sets a flag and then sends a local HTTP request, so the blocking GetContext call returns and the
 * loop can see the flag. When the loop ends, its finally block stops the listener, marks the
 * registered workers, resets the stop flags and raises Shutdown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Xml;
using Gardalor;
using Gardalor.Config;

/// <summary>
/// Acts as its own ILogFormatter, so the LoggerExtensions calls that pass this log through _logger
/// with messages left unchanged.
/// </summary>
public class HttpNetworkServer : ILogFormatter
{
    #region Static Fields

    /// <summary>
    /// Shared by all instances and used here only to log rejections of banned addresses.
    /// </summary>
    private static readonly AntiFloodPolicy s_antiFlood = new AntiFloodPolicy("AntiFlood", 60000, false);

    #endregion

    #region Fields

    /// <summary>
    /// Static, so every server instance in the process registers into and reads from the same map;
    /// all access locks on the dictionary itself.
    /// </summary>
    private static readonly Dictionary<Guid, ServerWorker2> s_workers = new Dictionary<Guid, ServerWorker2>();

    /// <summary>
    /// Set by Stop and cleared by the listener thread when its cleanup finishes.
    /// </summary>
    private volatile bool _stopRequested;
    /// <summary>
    /// Set when the listener thread finishes its cleanup and cleared again by Start.
    /// </summary>
    private volatile bool _stopped;

    /// <summary>
    /// Set by the listener thread once the listener is open; Start polls it to choose between
    /// success and its 30-second timeout.
    /// </summary>
    private bool _started;

    private readonly int _port;
    private readonly int _sslPort;
    private readonly object _syncRoot = new object();
    private readonly BanList _banList = new BanList();
    private Thread _listenerThread;
    private readonly IMcLogger _logger;
    private HttpListener _listener;
    private readonly string _serverName;
    private readonly IAuthorizator _authorizator;
    /// <summary>
    /// Must be set before the first request arrives. If the loop finds it null, the exception it
    /// throws is logged and the accept loop re-enters.
    /// </summary>
    private IEntityResolver _requestHandlerFactory;

    /// <summary>
    /// Copied into each worker's ServerName, separately from the serverName passed to the
    /// constructor.
    /// </summary>
    private string _clientTag;

    #endregion

    #region Properties

    public bool IsStopRequested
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

    public bool Start()
    {
        // Starts only when there is no live listener thread or a stop is pending; otherwise a
        // running server returns false without change. A pending stop is awaited with an unbounded
        // Join.
        if(_listenerThread == null || !_listenerThread.IsAlive || _stopRequested)
        {
            if(_listenerThread != null && _listenerThread.IsAlive)
                _listenerThread.Join();

            // A fresh HttpListener is needed each time, because ListenLoop's cleanup aborts the
            // previous one.
            _listener = new HttpListener();
            _started = false;
            lock (_syncRoot)
            {
                _stopped = false;
            }
            _listenerThread = new Thread(ListenLoop) { IsBackground = true, Name = "ListenerThread" };
            _listenerThread.Start();

            // Polls every 5 ms; for example, if the listener opens after 120 ms, Start returns
            // true after about 24 polls. After 30000 ms it returns false, but the thread keeps
            // running and may still open the listener later.
            Stopwatch sw = Stopwatch.StartNew();
            while(true)
            {
                if (_started)
                {
                    sw.Stop();
                    return true;
                }

                if(sw.ElapsedMilliseconds > 30000)
                    return false;

                Thread.Sleep(5);
                
            }
        }

        return false;
    }

    public void Stop()
    {
        lock (_syncRoot)
        {
            // Only the flag is set here; the listen loop sees it after its next GetContext
            // returns.
            _stopRequested = true;
        }

         // The request sent by SendStopRequest is what unblocks GetContext on the listener thread.
         ThreadPool.QueueUserWorkItem(SendStopRequest);
        // отправка запроса делается так потому что закрытие процесса 
        // при выполнении метода Stop (синхронный метод) заканчивается ошибкой Thread was being aborted. Соответственно
        // тут и причина бросания исключения
    }

    /// <summary>
    /// Returns true only if the listener thread ended within timeout, and false when there is no
    /// thread. The reference is cleared even on timeout, so a later Start creates a new thread
    /// without waiting for the old one.
    /// </summary>
    public bool WaitForStop(int timeout)
    {
        bool b = false;
        if (_listenerThread != null)
        {
            b = _listenerThread.Join(timeout);
            _listenerThread = null;
        }

        return b;
    }

    /// <summary>
    /// Returns null for an unknown id, including a worker already removed by OnWorkerShutdown.
    /// </summary>
    public static ServerWorker2 GetWorker(Guid id)
    {
        lock(s_workers)
        {
            if(s_workers.ContainsKey(id))
                return s_workers[id];

            return null;
        }
    }

    /// <summary>
    /// Returns a copy taken under the lock, so callers can enumerate it while the listener adds and
    /// removes workers.
    /// </summary>
    public static Dictionary<Guid, ServerWorker2> GetWorkers()
    {
        lock(s_workers)
        {
            return new Dictionary<Guid, ServerWorker2>(s_workers);
        }
    }

    IMcLogger ILogFormatter.Logger
    {
        get
        {
            return _logger;
        }
    }

    public event EventHandler Shutdown;


    private void RaiseShutdown()
    {
        Shutdown?.Invoke(this, new EventArgs());
    }

    #endregion

    public IEntityResolver RequestHandlerFactory
    {
        get
        {
            return _requestHandlerFactory;
        }
        set
        {
            _requestHandlerFactory = value;
        }
    }

    public string ClientTag
    {
        get
        {
            return _clientTag;
        }
        set
        {
            _clientTag = value;
        }
    }
    
    /// <summary>
    /// An sslPort of 0 disables the HTTPS prefix, because ListenLoop only binds SSL for positive
    /// ports.
    /// </summary>
    public HttpNetworkServer(int port, string serverName, IAuthorizator authorizator)
        : this(port, 0, serverName, authorizator)
    {
    }

    public HttpNetworkServer(int port, int sslPort, string serverName, IAuthorizator authorizator)
    {
        _port = port;
        _sslPort = sslPort;
        _serverName = serverName;
        _authorizator = authorizator;
        _logger = LogHost.GetLogger2(serverName);
        
    }

    /// <summary>
    /// Counts workers from every server instance, since the registry is static.
    /// </summary>
    public int HandlerCount
    {
        get
        {
            lock(s_workers)
            {
                return s_workers.Count;
            }
        }
    }

    private void ListenLoop()
    {
        try
        {
            try
            {
                try
                {
                    // The HTTP prefix is always registered; the wildcard host accepts requests for
                    // any host name on that port.
                    _listener.Prefixes.Add(string.Format("http://*:{0}/", _port));
                    if (_sslPort > 0)
                    {
                        try
                        {
                            // Binds the certificate and adds the HTTPS prefix before Start. If any
                            // of these throws, a new listener is built with only the HTTP prefix,
                            // so the server keeps running without SSL.
                            AnalystSettingsRegistry.Instance.GetSslSettings().BindCertificate(_sslPort);
                            _listener.Prefixes.Add(string.Format("https://*:{0}/", _sslPort));
                            _listener.Start();
                        }
                        catch (Exception ex)
                        {
                            LoggerExtensions.LogException(this, ex, "Не удалось открыть SSL порт. Пытаемся запустить без SSL.");
                            LogHost.ApplicationLogger.LogInfo("Не удалось открыть SSL порт. Пытаемся запустить без SSL.");
                            _listener = new HttpListener();

                            _listener.Prefixes.Add(string.Format("http://*:{0}/", _port));
                            _listener.Start();
                        }
                    }
                    else
                    {
                        _listener.Start();
                    }
                    
                    // Reached only after the listener opened. If opening failed, the outer catch
                    // exits the process instead, so Start never sees this flag.
                    _started = true;
                    LoggerExtensions.LogInfo(this, "Запущен сервер.");

                    // Ban checks are skipped on preview builds.
                    bool flag = !AppEnvironment.IsPreviewBuild;

                    int tickCount = Environment.TickCount;
                    int maxInterval = 60000;
                
                    // The outer loop restarts the accept loop after any logged exception other
                    // than OutOfMemoryException, so one failing request does not stop the server.
                    while (!IsStopRequested)
                    {
                        try
                        {
                            while (!IsStopRequested)
                            {
                                // Blocks until a request arrives; Stop relies on this by sending
                                // its own local request.
                                HttpListenerContext ctx = _listener.GetContext();
                                
                                LoggerExtensions.LogDebug(this, string.Format("Принят клиент {0} (код клиента {1:X})", ctx.Request.RemoteEndPoint, ctx.Request.GetHashCode()));
                                
                                IPEndPoint remoteEP = ctx.Request.RemoteEndPoint;

                                if (flag && remoteEP?.Address != null)
                                {
                                    // Banned clients have their connection aborted without a
                                    // response, and no worker is created.
                                    if (_banList.IsBanned(remoteEP.Address.ToString()))
                                    {
                                        s_antiFlood.LogInfo(string.Format("AntiFlood {0}", remoteEP.Address), "Connection was rejected. Reason: banned IP.", false);

                                        try
                                        {
                                            ctx.Response.Abort();
                                            continue;
                                        }
                                        catch (Exception ex)
                                        {
                                            LogHost.LogException(ex, "ifdkgkdfgmfgdkfd");
                                            continue;
                                        }
                                        
                                    }

                                }

                                // The stop request itself ends here, so it never gets a worker;
                                // the return falls through to the finally cleanup.
                                if (IsStopRequested)
                                    return;
                                
                                // A client-supplied RequestId header lets a request reuse an id;
                                // without it a new Guid is made. An unparsable value aborts the
                                // connection.
                                string requestId = ctx.Request.Headers["RequestId"];

                                Guid newRequestId = Guid.NewGuid();
                                if (!string.IsNullOrEmpty(requestId))
                                {
                                    try
                                    {
                                        newRequestId = XmlConvert.ToGuid(requestId);
                                    }
                                    catch (FormatException ex)
                                    {
                                        LoggerExtensions.LogException(this, ex, "Ошибка в NetworkServer.");
                                        ctx.Response.Abort();
                                        continue;
                                    }
                                }

                                if(RequestHandlerFactory == null)
                                    throw new GardalorException("Фабрика обработчиков запросов не был задан до начала работы network сервера.");

                                ServerWorker2 worker = new ServerWorker2(newRequestId, ctx, _serverName, RequestHandlerFactory, _banList, _authorizator) {ServerName = ClientTag};
                                
                                // The handler is attached before the worker is registered and run,
                                // so the worker's shutdown always finds its entry to remove.
                                worker.WorkerShutdown += OnWorkerShutdown;
                                lock (s_workers)
                                {
                                    // For a duplicate id, the older worker is detached from this
                                    // server, marked with MarkAsRunning and replaced, so only the
                                    // newest worker with that id stays registered.
                                    if(s_workers.ContainsKey(newRequestId))
                                    {
                                        ServerWorker2 previousWorker = s_workers[newRequestId];
                                        previousWorker.WorkerShutdown -= OnWorkerShutdown;
                                        previousWorker.MarkAsRunning();
                                        s_workers.Remove(newRequestId);
                                    }

                                    s_workers.Add(newRequestId, worker);
                                }

                                worker.Run();

                                // tickCount is passed by reference so the helper can restart the
                                // 60000 ms interval; when it returns true, a thread-monitor
                                // snapshot is logged.
                                if(TimeUtils.RestartIfTimeOver(ref tickCount, maxInterval))
                                {
                                    LogHost.GetLogger2("ThreadsMonitor").LogInfo(ServerWorker2.NetworkThreadsMonitor.GetDebugString());
                                }
                            }
                        }
                        catch(OutOfMemoryException ex)
                        {
                            // Out of memory is treated as fatal: the problem is recorded through
                            // ServerProblemsStorage and the process exits with code 1.
                            LogHost.LogException(ex, "Сбрасываем сервер.");
                            ServerProblemsStorage.SaveServerProblems(ServerProblems.OutOfMemory);
                            ProcessExitHelper.ForceGarbageCollectAndExit(1);                    
                        }
                        catch (Exception ex)
                        {
                            LoggerExtensions.LogException(this, ex, "Ошибка в NetworkServer.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure outside the per-request loop, such as failing to open the
                    // listener, writes the marker file and exits the process with code 1.
                    LoggerExtensions.LogException(this, ex, "Ошибка при запуске NetworkServer.");
                    WriteNotStartedMarker();
                    ProcessExitHelper.ForceGarbageCollectAndExit(1);
                }
            }
            finally
            {
                try
                {
                    // Cleanup order is: stop accepting, mark the registered workers, abort the
                    // listener, reset the flags, then raise Shutdown. The listener steps and the
                    // event are wrapped so their exceptions are logged and the later steps still
                    // run.
                    if (_listener.IsListening)
                    {
                        _listener.Stop();
                    }

                    LoggerExtensions.LogInfo(this, "Остановлен прием клиентских запросов.");
                }
                catch(Exception ex)
                {
                    LoggerExtensions.LogException(this, ex, "Ошибка отключении приема клиентских запросов.");
                }

                lock (s_workers)
                {
                    // Iterates the static registry, so workers of other server instances are
                    // marked too.
                    foreach(ServerWorker2 worker in s_workers.Values)
                    {
                        worker.MarkAsRunning();
                    }
                }

                try
                {
                    _listener.Abort();

                    LoggerExtensions.LogInfo(this, "Остановлен сервер.");
                }
                catch(Exception ex)
                {
                    LoggerExtensions.LogException(this, ex, "Ошибка при остановке сервера.");
                }

                // Clearing _stopRequested here lets Start create a new listener thread afterwards.
                lock (_syncRoot)
                {
                    _stopped = true;
                    _stopRequested = false;
                }

                try
                {
                    // Subscriber exceptions are logged here so they do not reach the outermost
                    // catch.
                    RaiseShutdown();
                }
                catch (Exception ex)
                {
                    LoggerExtensions.LogException(this, ex, "Ошибка в обработчике события NetworkServerShutdown.");
                }
            }
        }
        catch (Exception ex)
        {
            LoggerExtensions.LogException(this, ex, "");
        }
    }

    private void WriteNotStartedMarker()
    {
        LoggerExtensions.LogInfo(this, "write network server doesn't started file!");

        // The marker is written only once; an existing file is left as it is.
        if(FileStorage.Exists(AppFileNames.NetworkInitProblemsDetectorFilePath))
        {
            return;
        }

        using(MemoryStream memoryStream = new MemoryStream())
        {
            // The writer is disposed before ToArray so its buffered text, the digit 1 and a line
            // break, is flushed into the memory stream. ToArray still works on the closed
            // MemoryStream.
            using(StreamWriter writer = new StreamWriter(memoryStream))
            {
                writer.WriteLine(1);
            }

            FileStorage.WriteAllBytes(AppFileNames.NetworkInitProblemsDetectorFilePath, memoryStream.ToArray());
        }
    }

    /// <summary>
    /// Unsubscribes and removes by the worker's Id under the registry lock. A worker replaced by a
    /// duplicate id was detached earlier, so it never removes its successor.
    /// </summary>
    private void OnWorkerShutdown(object sender, EventArgs e)
    {
        ServerWorker2 worker = (ServerWorker2)sender;

        lock(s_workers)
        {
            worker.WorkerShutdown -= OnWorkerShutdown;

            s_workers.Remove(worker.Id);
        }
    }

    /// <summary>
    /// Returns the message unchanged, so log lines carry no server-specific prefix.
    /// </summary>
    string ILogFormatter.GetFormattedLogStr(string info)
    {
        return info;
    }

    private void SendStopRequest(object state)
    {
        try
        {
            string url = string.Format("http://127.0.0.1:{0}", _port);
            byte[] data = new byte[1] { 1 };

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentLength = data.Length;
            request.Timeout = 60000;
            request.ReadWriteTimeout = 60000;
            request.Proxy = null;

            Stream stream = request.GetRequestStream();
            try
            {
                stream.Write(data, 0, data.Length);
            }
            finally { stream.Close(); }
        }
        catch (WebException)
        {
            // WebException это нормальное поведение так как веб-сервер закрывается
            LoggerExtensions.LogDebug(this, "WebException. Успешно удалось остановить сервер.");
        }
        catch (Exception ex)
        {
            // Errors other than WebException are only logged at debug level.
            LoggerExtensions.LogDebugException(this, ex, "Ошибка при остановке сетевого сервера.");
        }
    }
}
