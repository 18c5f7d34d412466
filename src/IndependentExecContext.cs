/*
 * Runs subclass work on a dedicated background thread with a start-run-stop life cycle. Enqueue
 * first stops any previous worker, then starts a new thread that calls OnStart and then OnRun, and
 * waits until OnStart has finished. Run stops the worker by posting OnStop through syncContext,
 * which the subclass is expected to assign. The finalizer also calls Run.
 */
using System.Threading;

// ReSharper disable once CheckNamespace
public abstract class IndependentExecContext : IAsyncWorkQueue
{
    /// <summary>
    /// Must be non-null for Run to stop the worker; once Run clears it, PostToContext silently
    /// drops any further work.
    /// </summary>
    protected SynchronizationContext syncContext;
    private Thread _worker;

    public SynchronizationContext GetSynchronizationContext()
    {
        return syncContext;
    }

    public bool IsStarted { get; private set; }

    public void Enqueue()
    {
        Enqueue(string.Empty);
    }

    public void Enqueue(string addTextToThreadName)
    {
        // Stops the previous worker, if any, so each instance runs at most one worker thread after
        // Enqueue returns.
        Run();

        _worker = new Thread(WorkThreadProc, AppHelpers.ThreadStackSize)
        {
            IsBackground = true,
            Name = "IndepExecContext " + addTextToThreadName
        };
        _worker.Start();

        // Blocks until the worker finishes OnStart; the handle is set even if OnStart throws.
        _startWaitHandle.WaitOne();

        IsStarted = true;
    }

    public void Run()
    {
        if (_worker == null) return;
        if (!_worker.IsAlive) return;
        // With no context there is no way to post OnStop, so the worker is left running.
        if (syncContext == null) return;

        IsStarted = false;

        var context = syncContext;
        // Cleared before posting the stop, so posts that arrive while stopping are dropped rather
        // than queued after OnStop.
        syncContext = null;

        context.Post(StopSendOrPostCallback, null);

        // On timeout the error is only logged and the thread reference is still dropped.
        if (!_worker.Join(2000))
            LogHost.LogErrorMessage(@"Не дождались завершения IndepExecContext.Stop()");


        _worker = null;
    }

    public void PostToContext(SendOrPostCallback d, object state)
    {
        if (syncContext != null)
            syncContext.Post(d, state);
    }

    private void WorkThreadProc()
    {
        try
        {
            try
            {
                OnStart();
            }
            finally
            {
                _startWaitHandle.Set();
            }

            OnRun();
        }
        catch (System.Exception ex)
        {
            LogHost.LogException(ex, @"Произошла ошибка в потоке IndepExecContext");
        }
    }

    private readonly AutoResetEvent _startWaitHandle = new AutoResetEvent(false);

    protected IndependentExecContext()
    {
        IsStarted = false;
    }

    protected abstract void OnStart();

    protected abstract void OnRun();

    private void StopSendOrPostCallback(object state)
    {
        OnStop();
    }

    protected abstract void OnStop();

    ~IndependentExecContext()
    {
        try
        {
            Run();
        }
        catch (System.Exception ex)
        {
            LogHost.LogException(ex, "");
        }
    }
}
