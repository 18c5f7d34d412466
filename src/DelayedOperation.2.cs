/*
 * Runs an action once on a dedicated thread after a delay and tracks progress in _state:
 * NotStarted, then JustStarted, Waiting, Running and back to NotStarted. Start only works from
 * NotStarted. Stop resets the state, detaches the worker and interrupts it on a thread-pool
 * thread. The worker checks under the lock that it is still _workThread before each state change,
 * so a worker that Stop has detached, or that a later Start has replaced, cannot change the state.
 */
using System;
using System.Threading;
using Gardalor;
using Gardalor.Util;

public class DelayedOperation
{
    private ThreadWrapper _workThread;

    private readonly Action _action;

    private int _delay;

    private volatile DelayedOperationState _state;

    private readonly string _name;

    public DelayedOperation(string name, Action action)
    {
        _action = action;
        _name = name ?? string.Empty;
    }

    private void WorkFunc(ThreadArgs threadArgs)
    {
        try
        {
            CancellationToken cancellationToken = threadArgs.CancellationToken;
            // Start holds this lock while it calls ThreadWrapper.Run and assigns _workThread, so
            // this wait ensures the worker sees that assignment before it compares thread ids.
            lock (this)
            {
                if (_workThread == null || _workThread.ManagedThreadId != Thread.CurrentThread.ManagedThreadId)
                {
                    return;
                }
                _state = DelayedOperationState.Waiting;
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // Cancellation is checked before and after the sleep, so a cancelled worker never
            // reaches the action.
            Thread.Sleep(_delay);
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            lock (this)
            {
                if (_workThread == null || _workThread.ManagedThreadId != Thread.CurrentThread.ManagedThreadId)
                {
                    return;
                }
                _state = DelayedOperationState.Running;
            }

            _action();
            lock (this)
            {
                // If Stop or a new Start ran while the action was executing, the state belongs to
                // them and is left alone.
                if (_workThread != null && _workThread.ManagedThreadId == Thread.CurrentThread.ManagedThreadId)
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
            ErrorLogger.LogException(ex, "vdfjkfkdmflgbcd");
        }
    }

    public DelayedOperationState State
    {
        get
        {
            lock (this)
            {
                return _state;
            }
        }
    }

    public void Start(int delay)
    {
        try
        {
            lock (this)
            {
                // Calls made while an operation is pending are ignored. Example: Start(500)
                // followed by Start(100) within 500 ms still runs the action after 500 ms.
                if (_state != DelayedOperationState.NotStarted)
                {
                    return;
                }

                _state = DelayedOperationState.JustStarted;
                _delay = delay;
                _workThread = ThreadWrapper.Run(WorkFunc, string.Format("DelayedOperation_{0}", _name), ThreadUtils.ThreadMaxStackSize);
            }
        }
        catch (Exception ex)
        {
            ErrorLogger.LogException(ex, "dfmjkkffidsidf");
        }
    }

    public void Stop()
    {
        try
        {
            ThreadWrapper threadToStop = null;
            lock (this)
            {
                if (_state == DelayedOperationState.NotStarted)
                {
                    return;
                }

                if (_state == DelayedOperationState.Running)
                {
                    ErrorLogger.LogWarning(string.Format("Операция {0} не была заверешена, возможно она зависла.", _name));
                }

                _state = DelayedOperationState.NotStarted;
                if (_workThread != null)
                {
                    // A call from inside the action runs on the worker itself, so it only detaches
                    // the worker and does not interrupt it.
                    if (Thread.CurrentThread.ManagedThreadId == _workThread.ManagedThreadId)
                    {
                        ErrorLogger.LogInfo("Пытаемся остановить поток из того же потока");
                    }
                    else
                    {
                        threadToStop = _workThread;
                    }

                    _workThread = null;
                }
            }

            if (threadToStop != null)
            {
                // InterruptAndStop runs outside the lock and off the caller's thread, because the
                // worker takes the same lock.
                ThreadPool.QueueUserWorkItem(
                    th =>
                    {
                        try
                        {
                            ((ThreadWrapper)th).InterruptAndStop();
                        }
                        catch (Exception ex)
                        {
                            ErrorLogger.LogException(ex, "hoktuyrtsfv");
                        }
                    },
                    threadToStop);
            }
        }
        catch (Exception ex)
        {
            ErrorLogger.LogException(ex, "fudiivffdinmfk");
        }
    }
}
