/*
 * Routes parsed console commands. The built-in "-exit" is tried first, then each registered
 * executor in registration order until one accepts. Constructing a dispatcher sets the static
 * instance that the static Register and Unregister use, so a dispatcher must exist before anything
 * registers. Dispose clears both the executor list and that instance. An executor declines a
 * command by throwing UnknownCommandException. Other failures reach the caller as
 * ConsoleException.
 */
using System;
using System.Collections.Generic;
using Gardalor;

public sealed class ConsoleCommandDispatcher : IDisposable, ICommandExecutor
{
    private readonly IMessageWriter appTerminator;
    private readonly List<ICommandExecutor> commandExecutors;
    /// <summary>
    /// This holds the most recently constructed dispatcher. Register and Unregister dereference it,
    /// so calling them before construction or after Dispose throws NullReferenceException.
    /// </summary>
    private static ConsoleCommandDispatcher instance;
    private readonly object syncRoot = new object();
    internal ConsoleCommandDispatcher(IMessageWriter appTerminator)
    {
        if (appTerminator == null)
        {
            throw new ArgumentNullException("appTerminator");
        }

        this.appTerminator = appTerminator;
        this.commandExecutors = new List<ICommandExecutor>();
        ConsoleCommandDispatcher.instance = this;
    }

    public void Dispose()
    {
        this.commandExecutors.Clear();
        ConsoleCommandDispatcher.instance = null;
    }

    public static void Register(ICommandExecutor executor)
    {
        ConsoleCommandDispatcher.instance.commandExecutors.Add(executor);
    }

    public static void Unregister(ICommandExecutor executor)
    {
        ConsoleCommandDispatcher.instance.commandExecutors.Remove(executor);
    }

    /// <summary>
    /// Runs under syncRoot, so commands from any thread execute one at a time on this dispatcher.
    /// </summary>
    void ICommandExecutor.ExcecuteCommand(ConsoleCommand arg)
    {
        lock (this.syncRoot)
        {
            if (this.TryExecuteBuiltInCommand(arg))
            {
                return;
            }

            try
            {
                bool commandExcecuted = false;
                // The first executor that returns without throwing UnknownCommandException handles
                // the command, and the executors after it are not tried.
                foreach (ICommandExecutor commandExecutor in this.commandExecutors)
                {
                    try
                    {
                        commandExecutor.ExcecuteCommand(arg);

                        commandExcecuted = true;
                        break;
                    }
                    catch (UnknownCommandException)
                    {
                    }
                }

                if (!commandExcecuted)
                {
                    throw new UnknownCommandException(arg);
                }
            }
            catch (NotImplementedException)
            {
                throw new UnknownCommandException(arg);
            }
            catch (ConsoleException)
            {
                throw;
            }
            catch (Exception exc)
            {
                throw new ConsoleException(
                    "Unexpected error occurred while excecuting a console command " + arg.Name + ".",
                    exc);
            }
        }
    }

    /// <summary>
    /// "-exit 3" calls WriteMessage(3, ""). "-exit abc" and a bare "-exit" both use code 0, because
    /// a failed TryParse sets retCode to 0. Returning true means registered executors never see
    /// "-exit".
    /// </summary>
    private bool TryExecuteBuiltInCommand(ConsoleCommand command)
    {
        switch (command.Name)
        {
            case "-exit":
                int retCode = 0;
                if (command.Parameters.Length > 0)
                {
                    int.TryParse(command.Parameters[0], out retCode);
                }

                this.appTerminator.WriteMessage(retCode, "");
                return true;
            default:
                return false;
        }
    }
}
