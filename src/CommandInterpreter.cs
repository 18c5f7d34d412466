/*
 * Reads text lines on a background thread, parses each one as a ConsoleCommand and passes it to
 * the executor. If the constructing thread had a SynchronizationContext, commands are posted to
 * it; otherwise they run on the reader thread. A CommandException from parsing or execution is
 * written to the output writer as its message. _workFlag guards Start and Stop, and the worker
 * clears it when it exits.
 */
using System;
using System.IO;
using System.Threading;

internal class CommandInterpreter
{
    // Fields
    private Thread _processThread;
    private readonly TextReader _readerStream;
    private readonly TextWriter _writerStream;
    private readonly ICommandExecutor _commandExcecutor;
    private readonly SynchronizationContext _syncContext;
    private bool _workFlag;
    private bool _readErrorFlag;

    public CommandInterpreter(TextReader readerStream, TextWriter writerStream, ICommandExecutor commandExcecutor)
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

        // Captured once, so the thread that creates the interpreter decides where commands
        // execute.
        _syncContext = SynchronizationContext.Current;

        _readerStream = readerStream;
        _writerStream = writerStream;
        _commandExcecutor = commandExcecutor;

        // A background thread does not keep the process alive.
        this._processThread = new Thread(ProcessThreadFuncAsync)
        {
            IsBackground = true
        };
    }

    public void Start()
    {
        if (this._workFlag)
        {
            return;
        }

        this._workFlag = true;
        // A Thread object can be started only once, so after a previous run a fresh one replaces
        // it.
        if (this._processThread.ThreadState != ThreadState.Unstarted)
        {
            this._processThread = new Thread(ProcessThreadFuncAsync)
            {
                IsBackground = true
            };
        }
        this._processThread.Start();
    }

    public void Stop()
    {
        if (!this._workFlag)
        {
            return;
        }
        
        // _workFlag is not cleared here; the worker's finally block clears it when the thread
        // ends.
        Gardalor.Util.ThreadUtils.SleepInterruptAndAbort(this._processThread);
    }

    private void ProcessThreadFuncAsync()
    {
        try
        {
            while (this._workFlag)
            {
                // Starts empty so that after a read failure the loop takes the blank-line path.
                string line = string.Empty;
                try
                {
                    line = this._readerStream.ReadLine();
                }
                catch (IOException readException)
                {
                    // _readErrorFlag is never reset, so only the first read failure of this
                    // instance is logged; later failures just wait 10 seconds.
                    if (!this._readErrorFlag) // Log read error only one time
                    {
                        this._readErrorFlag = true;
                        LogHost.LogException(readException, "Ошибка во время чтения команд интерпритатора. Интерпритатор работать не будет.");
                    }
                    Thread.Sleep(10000);
                }

                // ReadLine returns null at end of stream, which is handled like a blank line: the
                // loop polls every 100 ms.
                if (string.IsNullOrWhiteSpace(line))
                {
                    Thread.Sleep(100);
                }
                else
                {
                    try
                    {
                        var cmd = ConsoleCommand.Parse(line);

                        if (_syncContext != null)
                            _syncContext.Post(o => _commandExcecuteCallbackAsync((ConsoleCommand)o), cmd);
                        else
                            _commandExcecuteCallbackAsync(cmd);
                    }
                    catch (CommandException ex)
                    {
                        // WriteLine calls ToString, which for CommandException returns only the
                        // message.
                        this._writerStream.WriteLine(ex);
                    }
                }
            }

            return;
        }
        catch (ThreadInterruptedException)
        {
            return;
        }
        catch (ThreadAbortException)
        {
            return;
        }
        finally
        {
            _workFlag = false;
        }
    }
    
    /// <summary>
    /// Takes object to match the Post callback state; only CommandException is reported to the
    /// writer, and other exceptions reach the caller.
    /// </summary>
    private void _commandExcecuteCallbackAsync(object obj)
    {
        try
        {
            this._commandExcecutor.ExcecuteCommand((ConsoleCommand)obj);
        }
        catch (CommandException ex)
        {
            this._writerStream.WriteLine(ex);
        }
    }
}
