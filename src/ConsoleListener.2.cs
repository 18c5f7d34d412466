/*
 * Reads console lines on a background thread, parses each into a command and hands it to the
 * executor, posting it to the synchronization context captured at construction when there is one.
 * Command errors are written back to the writer. The thread loops until cancelled, interrupted or
 * _isRunning is cleared, and its finally resets _isRunning so Start can run again once it has
 * ended.
 */
using System;
using System.IO;
using System.Threading;
using Gardalor.Util;

internal class ConsoleListener
{
	private ThreadWrapper _listenThread;
	private readonly TextReader _reader;
	private readonly TextWriter _writer;
	private readonly ICommandExecutor _commandExecutor;
	private readonly SynchronizationContext _syncContext;
	private bool _isRunning;
	private bool _readErrorReported;

	public ConsoleListener(TextReader readerStream, TextWriter writerStream, ICommandExecutor commandExcecutor)
	{
		if (readerStream == null)
			throw new ArgumentNullException(nameof(readerStream));
		if (writerStream == null)
			throw new ArgumentNullException(nameof(writerStream));
		if (commandExcecutor == null)
			throw new ArgumentNullException(nameof(commandExcecutor));
		// Captured on the constructing thread, so commands later run in that context instead of on
		// the listen thread.
		_syncContext = SynchronizationContext.Current;
		_reader = readerStream;
		_writer = writerStream;
		_commandExecutor = commandExcecutor;
	}

	public void Start()
	{
		if (_isRunning)
			return;
		_isRunning = true;
		_listenThread = ThreadWrapper.Run(Listen);
	}

	public void Stop()
	{
		if (!_isRunning)
			return;
		// _isRunning is not cleared here; it stays set until the listen thread leaves its loop.
		_listenThread?.InterruptAndStop();
	}

	private void Listen(ThreadArgs threadArgs)
	{
		try
		{
			var token = threadArgs.CancellationToken;
			while (!token.IsCancellationRequested && _isRunning)
			{
				var str = string.Empty;
				try
				{
					str = _reader.ReadLine();
				}
				catch (IOException ex)
				{
					// Logged only once; later read failures just wait 10 seconds and retry,
					// leaving str empty so the loop falls into the short idle sleep.
					if (!_readErrorReported)
					{
						_readErrorReported = true;
						ErrorLogger.LogError(ex, "Ошибка во время чтения команд интерпритатора. Интерпритатор работать не будет.");
					}
					if (token.IsCancellationRequested)
						break;
					Thread.Sleep(10000);
				}
				if (token.IsCancellationRequested)
					break;
				if (string.IsNullOrWhiteSpace(str))
					Thread.Sleep(100);
				else
					try
					{
						var command = ConsoleCommand.Parse(str);
						if (_syncContext != null)
							_syncContext.Post(ExecuteCommand, command);
						else
							ExecuteCommand(command);
					}
					catch (CommandException ex)
					{
						_writer.WriteLine(ex);
					}
			}
		}
		catch (ThreadInterruptedException)
		{
			// Do nothing.
		}
		catch (ThreadAbortException)
		{
			// Do nothing.
		}
		finally
		{
			_isRunning = false;
		}
	}

	private void ExecuteCommand(object message)
	{
		try
		{
			_commandExecutor.ExcecuteCommand((ConsoleCommand)message);
		}
		catch (CommandException ex)
		{
			_writer.WriteLine(ex);
		}
	}
}
