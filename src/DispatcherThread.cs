using System;
using System.Collections.Concurrent;
using System.Threading;
using Gardalor;

/// <summary>
/// A service thread that runs posted callbacks one after another, in the order they were posted.
/// Callbacks posted while it is stopped are dropped; an exception in one is logged and the thread
/// goes on with the next.
/// </summary>
internal class DispatcherThread : IRunnableService
{
	private readonly object _syncRoot = new object();
	private BlockingCollection<Tuple<SendOrPostCallback, object>> _queue;
	private Thread _thread;

	public void Start()
	{
		Start(nameof(DispatcherThread));
	}

	public void Start(string name)
	{
		lock (_syncRoot)
		{
			if (_thread != null)
				return;

			var queue = new BlockingCollection<Tuple<SendOrPostCallback, object>>();
			_queue = queue;
			_thread = new Thread(() => Run(queue)) { Name = name, IsBackground = true };
			_thread.Start();
		}
	}

	public void Stop()
	{
		Thread thread;
		lock (_syncRoot)
		{
			if (_thread == null)
				return;

			_queue.CompleteAdding();
			thread = _thread;
			_thread = null;
			_queue = null;
		}

		if (thread != Thread.CurrentThread)
			thread.Join();
	}

	public void Post(SendOrPostCallback callback, object state)
	{
		lock (_syncRoot)
		{
			if (_queue != null)
				_queue.Add(Tuple.Create(callback, state));
		}
	}

	private static void Run(BlockingCollection<Tuple<SendOrPostCallback, object>> queue)
	{
		foreach (var item in queue.GetConsumingEnumerable())
		{
			try
			{
				item.Item1(item.Item2);
			}
			catch (Exception exception)
			{
				LogHost.LogException(exception, "Error in a callback posted to " + Thread.CurrentThread.Name + ".");
			}
		}
	}
}
