/*
 * Runs an action once on a dedicated thread after a delay, tracking progress in a state machine
 * guarded by lock(this). Start moves the state from NotStarted to JustStarted and spawns the
 * worker. The worker moves it through Waiting and Running and back to NotStarted. Stop forces
 * NotStarted and detaches the worker. Before each state change the worker checks that it is still
 * the thread held in _workThread, so a detached worker cannot overwrite the state of a later run.
 */
using Gardalor;
using Gardalor.Util;
using System;
using System.Threading;

public class DelayedOperation
{
	private ThreadWrapper _workThread;

	private readonly Action _action;

	private int _delayMs;

	private volatile DelayedOperationState _state;

	private readonly string _name;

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

	public DelayedOperation(string name, Action action)
	{
		_action = action;
		_name = (name ?? string.Empty);
	}

	private void WorkFunc(ThreadArgs threadArgs)
	{
		try
		{
			CancellationToken token = threadArgs.CancellationToken;
			lock (this)
			{
				// Start assigns _workThread while holding this same lock, so the worker cannot
				// reach this check before that assignment; a mismatch means Stop or a newer Start
				// has taken over.
				if (_workThread == null || _workThread.ManagedThreadId != Thread.CurrentThread.ManagedThreadId)
				{
					return;
				}
				_state = DelayedOperationState.Waiting;
			}
			if (token.IsCancellationRequested)
			{
				return;
			}
			// The token is not observed during the sleep, so cancellation takes effect only after
			// the full delay unless the thread is interrupted.
			Thread.Sleep(_delayMs);
			if (token.IsCancellationRequested)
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
		catch (Exception e)
		{
			LogHost.LogException(e, "vdfjkfkdmflgbcd");
		}
	}

	public void Start(int delayMs)
	{
		try
		{
			lock (this)
			{
				// Calls made while a run is pending or executing are ignored, so a second Start
				// does not restart the delay.
				if (_state != DelayedOperationState.NotStarted)
				{
					return;
				}
				_state = DelayedOperationState.JustStarted;
				_delayMs = delayMs;
				_workThread = ThreadWrapper.Run(WorkFunc, "DelayedOperation_" + _name, ThreadUtils.ThreadMaxStackSize);
			}
		}
		catch (Exception e)
		{
			LogHost.LogException(e, "dfmjkkffidsidf");
		}
	}

	public void Stop()
	{
		try
		{
			ThreadWrapper thread = null;
			lock (this)
			{
				if (_state == DelayedOperationState.NotStarted)
				{
					return;
				}
				if (_state == DelayedOperationState.Running)
				{
					LogHost.LogDebugMessage(string.Format("Surgery {0} It was not completed, perhaps she hung.", new object[1] { _name }));
				}
				_state = DelayedOperationState.NotStarted;
				if (_workThread != null)
				{
					if (Thread.CurrentThread.ManagedThreadId == _workThread.ManagedThreadId)
					{
						LogHost.LogWarning("Trying to stop the stream from the same stream");
					}
					else
					{
						thread = _workThread;
					}
					_workThread = null;
				}
			}
			if (thread != null)
			{
				// The detached thread is stopped on a pool thread, so Stop returns without waiting
				// for it.
				ThreadPool.QueueUserWorkItem(delegate(object th)
				{
					try
					{
						((ThreadWrapper)th).InterruptAndStop();
					}
					catch (Exception e)
					{
						LogHost.LogException(e, "hoktuyrtsfv");
					}
				}, thread);
			}
		}
		catch (Exception e2)
		{
			LogHost.LogException(e2, "fudiivffdinmfk");
		}
	}
}
