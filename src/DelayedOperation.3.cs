/*
 * Runs an action once on its own named thread after a delay, and lets it be cancelled. A lock on
 * the instance guards a small state machine and the current thread reference. Start moves the
 * state from NotStarted to JustStarted, and the worker then moves it to Waiting, then Running,
 * then back to NotStarted. Stop resets the state and clears the thread reference. After each step
 * the worker checks that it is still the current thread, so a stopped worker quits without running
 * the action or overwriting the state.
 */
using System;
using System.Threading;
using Gardalor;
using Gardalor.Util;

public class DelayedOperation
{
    private readonly string _lockKey;
    
    private Thread _thread;

    private readonly Action _actionToRun;

    private int _timeoutMs;

    public DelayedOperation(string lockKey, Action actionToRun)
    {
        _actionToRun = actionToRun;
        _lockKey = lockKey ?? string.Empty;
    }

    private volatile DelayedOperationState _state = DelayedOperationState.NotStarted;

    public DelayedOperationState State
    {
        // The read is taken under the same lock as the writers, so callers see a value consistent
        // with the thread reference.
        get { lock (this) { return _state; } }
    }

    public void Start(int delayMs)
    {
        try
        {
            lock (this)
            {
                // A call made while the operation is pending or running is ignored. The earlier
                // delay is kept and no second thread is created.
                if (_state != DelayedOperationState.NotStarted)
                {
                    return;
                }

                _state = DelayedOperationState.JustStarted;

                _timeoutMs = delayMs;

                _thread = ThreadUtils.CreateThread(WorkingThreadFunc, string.Format("DelayedOperation_{0}", _lockKey));

                _thread.Start();
            }

        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "dfmjkkffidsidf");
        }
    }

    private void WorkingThreadFunc()
    {
        try
        {
            lock (this)
            {
                // Stop sets _thread to null, and a later Start replaces it. A worker that no
                // longer matches has been cancelled and returns.
                if (_thread != Thread.CurrentThread)
                {
                    return;
                }

                _state = DelayedOperationState.Waiting;
            }

            // The sleep is done outside the lock, so Stop and State are not blocked during the
            // delay. An interrupt from Stop ends the sleep with ThreadInterruptedException, which
            // is swallowed below.
            Thread.Sleep(_timeoutMs);

            lock (this)
            {
                if (_thread != Thread.CurrentThread)
                {
                    return;
                }

                _state = DelayedOperationState.Running;
            }

            // The action runs outside the lock. If it throws, the exception is logged and the
            // state stays Running until Stop is called.
            _actionToRun();

            lock (this)
            {
                // The state is reset only when this worker is still current, so it cannot reset an
                // operation started again after a Stop.
                if (_thread == Thread.CurrentThread)
                {
                    _state = DelayedOperationState.NotStarted;
                }
            }
                       
        }
        catch (ThreadInterruptedException)
        {
        }
        catch (ThreadAbortException)
        {
        }
        catch (Exception ex)
        {
          LogHost.LogException(ex, "vdfjkfkdmflgbcd");
        }
    }

    /// <summary>
    /// Прерывает операции если она запущена.
    /// Не особо гарантируется её остановка, но пытаемся использовать аккуратные методы типа interrupt и abort.
    /// </summary>
    public void Stop()
    {
        try
        {
            Thread threadToJoin = null;
            lock (this)
            {
                if (_state == DelayedOperationState.NotStarted)
                {
                    return;
                }

                // A stop during Running is only logged. The state is still reset and the thread is
                // detached.
                if (_state == DelayedOperationState.Running)
                {
                    //НЕ кидаем ее а только логгируем
                    LogHost.LogWarning(string.Format("Операция {0} не была заверешена, возможно она зависла.", _lockKey));
                }

                _state = DelayedOperationState.NotStarted;

                if (_thread != null)
                {
                    // A thread cannot interrupt itself, so a Stop called from inside the action
                    // only detaches the thread. The action then runs to its end, and the final
                    // identity check fails.
                    if (Thread.CurrentThread.ManagedThreadId == _thread.ManagedThreadId)
                    {
                        LogHost.LogErrorMessage("Пытаемся остановить поток из того же потока");
                    }
                    else
                    {
                        threadToJoin = _thread;
                    }

                    _thread = null;
                }        
            }

            if (threadToJoin != null)
            {
                // Interrupting and aborting is handed to a pool thread, so Stop returns without
                // waiting for the worker to end.
                ThreadPool.QueueUserWorkItem(
                th =>
                {
                    try
                    {
                        Gardalor.Util.ThreadUtils.SleepInterruptAndAbort((Thread)th);
                    }
                    catch (Exception ex)
                    {
                        LogHost.LogException(ex, "hoktuyrtsfv");
                    }
                }, threadToJoin);
            }
            
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "fudiivffdinmfk");
        }
    }
}
