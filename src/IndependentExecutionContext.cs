/*
 * Runs a subclass's OnStartup, OnRun and OnShutdown hooks on a dedicated thread. Initialize starts
 * the thread and blocks until OnStartup finishes, and OnRun then continues on that thread.
 * Shutdown and Post work only after a subclass sets _syncContext, which dispatches OnShutdown and
 * posted callbacks.
 */
using System;
using System.Threading;
using Gardalor.Util;
using Gardalor;

public abstract class IndependentExecutionContext : IDispatcherContext
{
    protected SynchronizationContext _syncContext;
    private Thread _thread;
    private bool _started;
    private readonly AutoResetEvent _OnProgramShownEvent = new AutoResetEvent(false);

    protected IndependentExecutionContext()
    {
        SetRunning(false);
    }

    ~IndependentExecutionContext()
    {
        try
        {
            Shutdown();
        }
        catch (Exception e)
        {
            // Shutdown errors are logged so they are not thrown from the finalizer.
            LogHost.LogException(e, "");
        }
    }

    public SynchronizationContext GetSynchronizationContext()
    {
        return _syncContext;
    }

    public bool IsRunning()
    {
        return _started;
    }

    private void SetRunning(bool value)
    {
        _started = value;
    }

    public void Initialize()
    {
        Initialize(string.Empty);
    }

    /// <summary>
    /// Blocks until OnStartup has finished on the new thread. If OnStartup throws, the error is
    /// logged on that thread and this call still returns.
    /// </summary>
    public void Initialize(string aName)
    {
        // A previous thread is stopped first, but only when it is alive and has a context.
        Shutdown();
        _thread = ThreadUtils.CreateThread(InnerStart, "IndepExecContext " + aName);
        _thread.Start();
        _OnProgramShownEvent.WaitOne();
        SetRunning(true);
    }

    public void Shutdown()
    {
        if (_thread != null &&
            _thread.IsAlive &&
            _syncContext != null)
        {
            SetRunning(false);
            // Clearing the context before posting makes later Post calls drop silently and a
            // repeated Shutdown do nothing.
            var c = _syncContext;
            _syncContext = null;
            c.Post(InnerStop, null);
            // Waits at most 2000 ms; on timeout it only logs, and the thread reference is dropped
            // either way.
            if (!_thread.Join(2000))
            {
                LogHost.LogErrorMessage("Не дождались завершения IndepExecContext.Stop()");
            }
            _thread = null;
        }
    }

    public void Post(SendOrPostCallback callback, Object state)
    {
        if (_syncContext != null)
        {
            _syncContext.Post(callback, state);
        }
    }

    // ReSharper disable once InconsistentNaming
    private void InnerStart()
    {
        try
        {
            try
            {
                OnStartup();
            }
            finally
            {
                // Set in finally so Initialize, whose WaitOne has no timeout, is released even
                // when OnStartup throws.
                _OnProgramShownEvent.Set(); //OnRun может залочиться
            }
            OnRun();
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Произошла ошибка в потоке IndepExecContext");
        }
    }

    private void InnerStop(object state)
    {
        OnShutdown();
    }
    protected abstract void OnStartup();
    protected abstract void OnRun();
    protected abstract void OnShutdown();
}
