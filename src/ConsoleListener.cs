/*
 * Reads lines from a text reader on a background thread, parses each into a ConsoleCommand and
 * passes it to an executor. Any ConsoleException message is written to the writer. If a
 * synchronization context exists at construction, commands are posted to it while reading
 * continues; without one, they run inline on the reading thread. Start launches the loop once.
 * Stop interrupts the thread, and the loop clears isRunning when it ends, which allows a later
 * Start.
 */
using System;
using System.IO;
using System.Threading;
using Gardalor.Util;

internal class ConsoleListener
{
    private ThreadWrapper _listenThread;
    private readonly TextReader readerStream;
    private readonly TextWriter writerStream;
    private readonly ICommandExecutor commandExcecutor;
    private readonly SynchronizationContext runContext;

    private bool isRunning;
    /// <summary>
    /// Set on the first read IOException and never reset, so each listener logs a read failure at
    /// most once.
    /// </summary>
    private bool readErrorLogged;

    public ConsoleListener(
        TextReader readerStream,
        TextWriter writerStream,
        ICommandExecutor commandExcecutor)
    {
        if (readerStream == null)
        {
            throw new ArgumentNullException("readerStream");
        }

        if (writerStream == null)
        {
            throw new ArgumentNullException("writerStream");
        }

        if (commandExcecutor == null)
        {
            throw new ArgumentNullException("commandExcecutor");
        }

        // The context is captured at construction, so the listener should be built on the thread
        // whose context is meant to run commands.
        this.runContext = SynchronizationContext.Current;
        this.readerStream = readerStream;
        this.writerStream = writerStream;
        this.commandExcecutor = commandExcecutor;
    }

    public void Start()
    {
        if (this.isRunning)
        {
            return;
        }

        // The flag is set before the thread starts, so a second Start call returns early.
        this.isRunning = true;

        this._listenThread = ThreadWrapper.Run(this.Listen);
    }

    public void Stop()
    {
        if (!this.isRunning)
        {
            return;
        }

        // Stop does not clear isRunning itself. The finally block in Listen does that once the
        // thread leaves the loop.
        this._listenThread?.InterruptAndStop();
    }

    private void Listen(ThreadArgs threadArgs)
    {
        try
        {
            CancellationToken cancellationToken = threadArgs.CancellationToken;

            while (!cancellationToken.IsCancellationRequested && this.isRunning)
            {
                string line = string.Empty;

                try
                {
                    // ReadLine returns null at end of stream. The blank-line check below treats
                    // that null like an empty line, so the loop then polls every 100 ms.
                    line = this.readerStream.ReadLine();
                }
                catch (IOException exc)
                {
                    if (!this.readErrorLogged)
                    {
                        this.readErrorLogged = true;
                        LogHost.LogDebugException(
                            exc,
                            "Error while reading interpreter commands.The interpreter will not work.");

                    }

                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }

                    // After an IOException, the loop waits 10 seconds before retrying. The line
                    // stays empty, so it then falls through to the blank-line pause.
                    Thread.Sleep(10000);
                }

                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                if (string.IsNullOrWhiteSpace(line))
                {
                    Thread.Sleep(100);
                    continue;
                }

                try
                {
                    ConsoleCommand command = ConsoleCommand.Parse(line);

                    if (this.runContext != null)
                    {
                        // Post is asynchronous, so the next line may be read and parsed before
                        // this command has run.
                        this.runContext.Post(this.ExcecuteCommand, command);
                    }
                    else
                    {
                        this.ExcecuteCommand(command);
                    }
                }
                catch (ConsoleException exc)
                {
                    // ConsoleException.ToString returns only the message, so this prints the
                    // message without a stack trace.
                    this.writerStream.WriteLine(exc);
                }
            }
        }
        catch (ThreadInterruptedException)
        {
        }
        catch (ThreadAbortException)
        {
        }
        finally
        {
            // Runs on every exit path, including interrupt and cancellation, so Start can launch a
            // new thread afterwards.
            this.isRunning = false;
        }
    }

    /// <summary>
    /// Has the object-state signature that Post requires. The state is always the ConsoleCommand
    /// parsed in Listen.
    /// </summary>
    private void ExcecuteCommand(object arg)
    {
        try
        {
            this.commandExcecutor.ExcecuteCommand((ConsoleCommand)arg);
        }
        catch (ConsoleException exc)
        {
            this.writerStream.WriteLine(exc);
        }
    }
}
