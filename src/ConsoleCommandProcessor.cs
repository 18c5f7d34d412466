/*
 * Dispatches console commands to a list of registered executors. The last constructed instance is
 * stored in a static field, and the static Register and Unregister methods go through it. A
 * command is first checked for "-exit", which is passed to the notifier as an exit code. Otherwise
 * each executor is tried in registration order until one does not throw UnknownCommandException.
 */
using System;
using System.Collections.Generic;

public sealed class ConsoleCommandProcessor : IDisposable, ICommandExecutor
{
    readonly IMessageNotifier _appTerminator;
    readonly List<ICommandExecutor> _executors;

    static ConsoleCommandProcessor _instance;

    readonly object lockObject = new object();

    internal ConsoleCommandProcessor(IMessageNotifier appTerminator)
    {
        if (appTerminator == null)
            throw new ArgumentNullException(nameof(appTerminator));

        this._appTerminator = appTerminator;
        this._executors = new List<ICommandExecutor>();
        _instance = this;
    }

    public void Dispose()
    {
        _executors.Clear();
        _instance = null;
    }

    public static void Register(ICommandExecutor provider)
    {
        // The executor is added to the static instance, so an instance must have been constructed
        // and not yet disposed.
        _instance._executors.Add(provider);
    }

    public static void Unregister(ICommandExecutor provider)
    {
        _instance._executors.Remove(provider);
    }

    void ICommandExecutor.ExcecuteCommand(ConsoleCommand command)
    {
        // The lock makes commands run one at a time, even when they arrive from several threads.
        lock (lockObject)
        {
            if (TryHandleExitCommand(command))
                return;

            try
            {
                var executed = false;
                foreach (var provider in _executors)
                {
                    // An executor rejects a command by throwing UnknownCommandException, and the
                    // next executor is then tried; any other exception ends the search and is
                    // handled by the outer catches.
                    try
                    {
                        provider.ExcecuteCommand(command);
                        executed = true;
                        break;
                    }
                    catch (UnknownCommandException)
                    {
                    }
                }

                if (!executed)
                    throw new UnknownCommandException(command);
            }
            catch (NotImplementedException)
            {
                // Executors that throw NotImplementedException are reported as not knowing the
                // command.
                throw new UnknownCommandException(command);
            }
            catch (CommandException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw new CommandException($"Unexpected error occurred while excecuting a console command {command.Name}.", exception);
            }
        }
    }

    bool TryHandleExitCommand(ConsoleCommand command)
    {
        if (command.Name == "-exit")
        {
            var result = 0;
            // TryParse sets the result to 0 on failure, so "-exit abc" exits with code 0, just
            // like a bare "-exit".
            if (command.Parameters.Length > 0)
                Int32.TryParse(command.Parameters[0], out result);

            _appTerminator.Notify(result, String.Empty);
            return true;
        }

        return false;
    }
}
