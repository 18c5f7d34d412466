/*
 * Runs camera commands one at a time on a dedicated background thread. Callers put commands into
 * one of two queues: a priority queue created here and a base queue passed in by the derived
 * class. The worker thread always drains the priority queue first and sends each command through
 * the command channel. After each command it calls OnCommandExecuted, whether the command
 * succeeded or failed. Events raised by the channel are passed on through NewEvent. Dispose stops
 * the loop and disposes the channel.
 */
using System;
using Gardalor;
using Gardalor.Util;
using Gardalor.RealTimeFrameProviding;
using System.Threading;

using CameraCommand = Gardalor.RealTimeFrameProviding.CameraCommand;

public abstract class CameraCommandDispatcherBase : IDisposable
{
    /// <summary>
    /// Priority queue; its capacity is twice that of the base queue, and it is checked before the
    /// base queue on every pass.
    /// </summary>
    protected readonly DataQueue<CameraCommand> CommandQueueSpecial;
    protected readonly DataQueue<CameraCommand> CommandQueueBase;
    protected readonly ICameraCommandChannel commandChannel;
    volatile bool _isDisposed;

    protected readonly IMcLogMgr logger;

    /// <summary>
    /// True while the worker is waiting or between commands, and false only while a dequeued
    /// command is being executed; other threads read it to tell whether the channel is busy.
    /// </summary>
    protected volatile bool queueIdle = true;

    // CONSTRUCTION -------------------------------------------
    protected CameraCommandDispatcherBase(ICameraCommandChannel commandExecutor, DataQueue<CameraCommand> commandQueueBase)
    {
        this.logger = ApplicationHost.PluginHost.GetCamerasLogManager();

        CommandQueueBase = commandQueueBase;
        CommandQueueSpecial = new DataQueue<CameraCommand>(commandQueueBase.MaxSize * 2, false, false);

        commandChannel = commandExecutor;
        // Channel events are re-raised with this dispatcher as the sender, so subscribers never
        // handle the channel directly.
        commandChannel.NewEvent += (s, e) => OnNewEvent(e.Value);

        ThreadUtils.StartThread(ProcessCommands, "Command Executor Thread");
    }


    // OTHER ---------------------------------

    public virtual void ExecuteCommandAsync(CameraCommand command)
    {
        CommandQueueBase.Enqueue(command);
    }

    protected virtual void OnCommandExecuted(CameraCommand command)
    {
    }

    // THREADS ------------------------------

    void ProcessCommands()
    {
        try
        {
            var waitHandles = new WaitHandle[]
            {
                CommandQueueSpecial.GetWaitHandle(), // приоритент у этой очереди, чтобы получить GetCapabilities - управление панелью используется на клиенте
                CommandQueueBase.GetWaitHandle()
            };

            while (!_isDisposed)
            {
                queueIdle = true; // чтобы из PtzTourController можно было оперативно определить, что команда выполняется (выполняется Execute)

                // The one-second timeout lets the loop re-check _isDisposed at least once a second
                // even when no command arrives.
                if (WaitHandle.WaitAny(waitHandles, 1000) != WaitHandle.WaitTimeout)
                {
                    // Either wait handle may have woken the loop, but the priority queue is always
                    // tried first; if it yields null, the base queue is tried.
                    var command = CommandQueueSpecial.Dequeue() ?? CommandQueueBase.Dequeue();
                    if (command != null)
                    {
                        queueIdle = false;
                        try
                        {
                            commandChannel.Execute(command);
                        }
                        catch (Exception ex)
                        {
                            logger.LogException(ex, "Ошибка выполнения команды");
                        }
                        finally
                        {
                            // Runs after both success and failure, so derived state tied to a
                            // command is always released.
                            OnCommandExecuted(command);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ErrorLogger.LogException(ex, "{7C929B89-3894-4733-992C-D2B7168606DC}");
        }
    }


    // EVENTS ------------------

    public event EventHandler<EventArg<RawEvent>> NewEvent;

    protected virtual void OnNewEvent(RawEvent eventObj)
    {
        var handler = NewEvent;
        if (handler != null)
            handler(this, new EventArg<RawEvent>(eventObj));
    }


    // DISPOSING ------------------
    public virtual void Dispose()
    {
        // The loop sees this flag within about a second and ends the thread.
        _isDisposed = true;
        commandChannel.Dispose();
    }
}
