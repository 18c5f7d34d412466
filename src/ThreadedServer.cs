/*
 * Runs a subclass's RunCycle repeatedly on one background thread until Stop is called or the
 * thread is canceled. Start launches the thread and marks it pending until MainLoop reports itself
 * active. Stop sets a flag the loop checks between cycles and raises Stopping. If a cycle throws,
 * the error is logged, Faulted and then Stopping are raised, and the loop ends.
 */
using System;
using Gardalor;
using Gardalor.Util;

public class ThreadedServer : ILogFormatter
{
	private readonly object _lock = new object();
	private volatile bool _serverStopRequested;
	private volatile bool _serverStarted;
	private volatile bool _mainLoopIsActive;
	private ThreadWrapper _serverThread;
	protected readonly IMcLogger logger;
	private readonly int _lowPriorityThread;
	public readonly bool ReportErrors;
	public const int DefaultTimeoutMs = 3000;

	public string Name { get; private set; }

	public bool IsStartPending
	{
		get
		{
			lock (_lock)
			{
				return _serverStarted;
			}
		}
	}

	public bool IsStopRequested
	{
		get
		{
			lock (_lock)
			{
				return _serverStopRequested;
			}
		}
	}

	public bool IsRunning
	{
		get
		{
			lock (_lock)
			{
				return _mainLoopIsActive;
			}
		}
	}

	public event EventHandler Stopping;

	private void NotifyClientStopRequestedEvent()
	{
		// Handlers run while _lock is held, so the state properties block on other threads until
		// the handlers return.
		lock (_lock)
		{
			var handler = Stopping;
			if (handler != null)
			{
				handler(this, new EventArgs());
			}
		}
	}

	public event EventHandler Faulted;

	private void NotifyClientMainThreadFinishedEvent()
	{
		lock (_lock)
		{
			var handler = Faulted;
			if (handler != null)
			{
				handler(this, new EventArgs());
			}
		}
		NotifyClientStopRequestedEvent();
	}

	public ThreadedServer(bool enableLogger = true) : this("ServerTemplate", enableLogger)
	{
	}

	public ThreadedServer(string name, bool enableLogger = true) : this(name, 0, enableLogger)
	{
	}

	/// <summary>
	/// cpu is kept in _lowPriorityThread and passed on to ThreadWrapper.Run.
	/// </summary>
	public ThreadedServer(string name, int cpu, bool enableLogger = true)
	{
		Name = name;
		logger = LogHost.GetLogger2(Name);
		_serverStarted = false;
		_serverStopRequested = false;
		_mainLoopIsActive = false;
		_lowPriorityThread = cpu;
		ReportErrors = enableLogger;
	}

	public virtual void Start()
	{
		lock (_lock)
		{
			// _serverStopRequested is never reset, so once Stop has been called, Start does
			// nothing on this instance. Repeated Start calls also launch only one thread.
			if (!_serverStopRequested && !_mainLoopIsActive && !_serverStarted)
			{
				_serverStarted = true;
				_serverThread = ThreadWrapper.Run(MainLoop, Name, _lowPriorityThread);
			}
		}
	}

	public virtual void Stop()
	{
		lock (_lock)
		{
			_serverStopRequested = true;
			NotifyClientStopRequestedEvent();
		}
	}

	private void MainLoop(ThreadArgs threadArgs)
	{
		try
		{
			lock (_lock)
			{
				_serverStarted = false;
				_mainLoopIsActive = true;
			}
			// The stop flag is read between cycles, so a RunCycle in progress finishes before the
			// loop exits.
			while (threadArgs.IsNotCanceled && !_serverStopRequested)
			{
				RunCycle();
			}
		}
		catch (Exception ex)
		{
			if (ReportErrors)
			{
				LoggerExtensions.LogException(this, ex, "Error processing the main server cycle.");
			}
			try
			{
				NotifyClientMainThreadFinishedEvent();
			}
			catch (Exception exception)
			{
				LoggerExtensions.LogException(this, exception, "Error processing the server stop event when an error.");
			}
		}
		finally
		{
			// Runs both on normal exit and after a fault, so IsRunning turns false either way.
			lock (_lock)
			{
				_mainLoopIsActive = false;
			}
		}
	}

	protected virtual void RunCycle()
	{
	}

	IMcLogger ILogFormatter.Logger
	{
		get { return logger; }
	}

	string ILogFormatter.GetFormattedLogStr(string info)
	{
		return info;
	}
}
