using System;
using System.Threading;

using Gardalor;

/// <summary>
///     Серверный шаблон.
/// </summary>
public class ServerTemplate : ILogFormatter
{
    /// <summary>
    ///     Имя.
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    ///     Флаг запроса остановки сервера.
    /// </summary>
    private volatile bool _isStopRequested;

    /// <summary>
    ///     Флаг что сервер запускается.
    /// </summary>
    private volatile bool _isStarting;

    /// <summary>
    ///     Флаг что сервер работает.
    /// </summary>
    private volatile bool _isRunning;

    /// <summary>
    ///     Объект блокировки.
    /// </summary>
    private readonly object _syncRoot = new object();

    /// <summary>
    ///     Поток основного цикла сервера.
    /// </summary>
    private readonly Thread _workerThread;

    /// <summary>
    ///     Класс журналирования.
    /// </summary>
    protected readonly Gardalor.IMcLogger logger;

    public const Int32 DefaultTimeoutMs = 3000;

    public readonly Boolean LogErrors;

    /// <summary>
    ///     Флаг что сервер запускается.
    /// </summary>
    public bool IsStarting
    {
        get { lock (_syncRoot) return _isStarting; }
    }

    /// <summary>
    ///     Флаг запроса остановки сервера.
    /// </summary>
    public bool IsStopRequested
    {
        get { lock (_syncRoot) return _isStopRequested; }
    }

    /// <summary>
    ///     Флаг что сервер работает.
    /// </summary>
    public bool IsRunning
    {
        get { lock (_syncRoot) return _isRunning; }
    }

    /// <summary>
    ///     Событие остановки сервера.
    /// </summary>
    public event EventHandler Stopping;

    /// <summary>
    ///     Обработка события остановки сервера.
    /// </summary>
    private void OnStopping()
    {
        // Handlers run while the lock is held; the monitor is reentrant, so a handler on this
        // thread may read the state properties without blocking.
        lock (_syncRoot)
        {
            var handler = Stopping;
            if (handler != null)
                handler(this, new EventArgs());
        }
    }

    /// <summary>
    ///     Событие остановки сервера при ошибке.
    /// </summary>
    public event EventHandler Stopped;

    /// <summary>
    ///     Обработка события остановки сервера при ошибке.
    /// </summary>
    private void OnStopped()
    {
        lock (_syncRoot)
        {
            var handler = Stopped;
            if (handler != null)
                handler(this, new EventArgs());
        }

        OnStopping();
    }

    public ServerTemplate(bool logErrors = true) : this("ServerTemplate", logErrors)
    {
    }

    public ServerTemplate(string name, bool logErrors = true) : this(name, 0, logErrors)
    {
    }

    public ServerTemplate(string name, Int32 maxStackSize, Boolean logErrors = true)
    {
        Name = name;
        logger = LogHost.GetLogger2(Name);

        _isStarting = false;
        _isStopRequested = false;
        _isRunning = false;

        // The thread is created once per instance and is a background thread, so it does not keep
        // the process alive; a maxStackSize of 0 means the default stack size.
        _workerThread = new Thread(RunLoop, maxStackSize) { IsBackground = true, Name = Name };

        LogErrors = logErrors;
    }
    //---------------------------------------------------------------------------
    /// <summary>
    ///     Запуск сервера.
    /// </summary>
    public virtual void Start()
    {
        lock (_syncRoot)
        {
            // Start does nothing once Stop has been called or while the loop runs, and nothing
            // here resets the stop flag, so a stopped instance is not restarted.
            if (!_isStopRequested && !_isRunning && !_isStarting
                && (_workerThread.ThreadState & ThreadState.Unstarted) != 0)
            {
                _isStarting = true;
                _workerThread.Start();
            }
        }
    }

    /// <summary>
    ///     Остановка сервера.
    /// </summary>
    public virtual void Stop()
    {
        lock (_syncRoot)
        {
            // Every call raises Stopping again, even if a stop was already requested.
            _isStopRequested = true;

            OnStopping();
        }
    }
    //---------------------------------------------------------------------------
    /// <summary>
    ///     Основной цикл сервера.
    /// </summary>
    private void RunLoop()
    {
        try
        {
            // Both flags change under the lock, so readers never see the server as starting and
            // running at once.
            lock (_syncRoot)
            {
                _isStarting = false;
                _isRunning = true;
            }

            // The stop flag is checked only between iterations, so Stop takes effect after the
            // current OnRunIteration returns.
            while (!_isStopRequested)
            {
                OnRunIteration();
            }
        }
        catch (Exception exp)
        {
            if (LogErrors)
                LoggerExtensions.LogException(this, exp, "Ошибка при обработке основного цикла сервера.");

            // OnStopped raises Stopped and then Stopping; a throwing handler is logged here, so
            // the finally block still clears the running flag.
            try
            {
                OnStopped();
            }
            catch (Exception ex)
            {
                LoggerExtensions.LogException(this, ex, "Ошибка при обработке события остановки сервера при ошибке.");
            }
        }
        finally
        {
            // The running flag is cleared on every exit path, both normal stop and failure.
            lock (_syncRoot)
            {
                _isRunning = false;
            }
        }
    }

    /// <summary>
    ///     Переопределяемая итерация основного цикла сервера.
    /// </summary>
    protected virtual void OnRunIteration()
    {
    }

    IMcLogger ILogFormatter.Logger => logger;

    string ILogFormatter.GetFormattedLogStr(string info)
    {
        return info;
    }
}
