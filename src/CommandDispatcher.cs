/*
 * Runs a parsed console command, handling "-exit" itself by sending its exit code through the
 * message sender. Otherwise executors are tried in registration order, under a lock, until one
 * does not reject the command with UnknownCommandException, and failures come back as
 * CommandException. The static register methods act on the most recently constructed dispatcher,
 * and Dispose clears it.
 */
using System;
using System.Collections.Generic;

public sealed class CommandDispatcher : IDisposable, ICommandExecutor
{
	private readonly IMessageSender _messageSender;
	private readonly List<ICommandExecutor> _executors;
	private readonly object _syncRoot = new object();
	private static CommandDispatcher _instance;

	internal CommandDispatcher(IMessageSender appTerminator)
	{
		if (appTerminator == null)
			throw new ArgumentNullException(nameof(appTerminator));
		_messageSender = appTerminator;
		_executors = new List<ICommandExecutor>();
		// The static registration methods go through this field, so a dispatcher must be
		// constructed, and not yet disposed, before executors are registered.
		_instance = this;
	}

	public void Dispose()
	{
		_executors.Clear();
		_instance = null;
	}

	public static void RegisterExecutor(ICommandExecutor helper)
		=> _instance._executors.Add(helper);

	public static void UnregisterExecutor(ICommandExecutor helper)
		=> _instance._executors.Remove(helper);

	void ICommandExecutor.ExcecuteCommand(ConsoleCommand command)
	{
		lock (_syncRoot)
		{
			if (TryHandleExitCommand(command))
				return;
			try
			{
				var any = false;
				foreach (var helper in _executors)
				{
					try
					{
						helper.ExcecuteCommand(command);
						any = true;
						break;
					}
					catch (UnknownCommandException)
					{
						// Do nothing.
					}
				}
				if (!any)
					throw new UnknownCommandException(command);
			}
			catch (NotImplementedException)
			{
				throw new UnknownCommandException(command);
			}
			catch (CommandException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new CommandException($"Unexpected error occurred while excecuting a console command {command.Name}.", ex);
			}
		}
	}

	private bool TryHandleExitCommand(ConsoleCommand command)
	{
		if (command.Name == "-exit")
		{
			var code = 0;
			if (command.Parameters.Length > 0)
				int.TryParse(command.Parameters[0], out code);
			_messageSender.SendMessage(code, "");
			return true;
		}

		return false;
	}
}
