using System;
using System.Threading;

using Gardalor;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

/// <summary>
/// Runs camera commands one at a time on its own thread, taking special commands before ordinary
/// ones and logging every failure.
/// </summary>
public abstract class CameraCommandProcessor : IDisposable

{
    #region Переменные

    /// <summary>
    /// Очередь специальных команд
    /// </summary>
    protected readonly DataQueue<CameraCommand> CommandQueueSpecial;

    /// <summary>
    /// Очередь обычных команд
    /// </summary>
    protected readonly DataQueue<CameraCommand> CommandQueueBase;

    /// <summary>
    /// Исполнитель команд
    /// </summary>
    protected readonly ICameraCommandExecutor CommandExecutor;

    /// <summary>
    /// Признак того, что экземпляр был освобождён
    /// </summary>
    private volatile bool _isDisposed;

    /// <summary>
    /// Менеджер лога действий с камерами
    /// </summary>
    protected readonly IMcLogMgr Logger;

    #endregion // Переменные


    #region Конструкторы

    /// <summary>
    /// Устанавливает все необходимые значения полям
    /// </summary>
    /// <param name="commandExecutor">Экземпляр исполнителя команд</param>
    /// <param name="commandQueueBase">Очередь команд для выполнения</param>
    protected CameraCommandProcessor(ICameraCommandExecutor commandExecutor, DataQueue<CameraCommand> commandQueueBase)
    {
        Logger = ApplicationHost.PluginHost.GetCamerasLogManager();

        CommandQueueBase = commandQueueBase;
        // The special queue gets twice the capacity of the base queue, e.g. a base MaxSize of 50
        // gives 100.
        CommandQueueSpecial = new DataQueue<CameraCommand>(commandQueueBase.MaxSize * 2, false, false);

        CommandExecutor = commandExecutor;
        // Executor events are re-raised as this processor's NewEvent, so subscribers never need
        // the executor itself.
        CommandExecutor.NewEvent += (s, a) => OnNewEvent(a.Value);

        // Запуск отдельного потока для выполнения команд
        ThreadUtils.StartThread(ExecuteCommandsLoop, $"Command Executor Thread");
    }

    #endregion // Конструкторы


    #region Обработчики событий

    public event EventHandler<EventArg<RawEvent>> NewEvent;

    #endregion // Обработчики событий


    #region Открытые методы

    /// <summary>
    /// Добавить команду в очередь на выполнение
    /// </summary>
    /// <param name="command">Команда для выполнения</param>
    public virtual void ExecuteCommandAsync(CameraCommand command)
    {
        CommandQueueBase.Enqueue(command);
        return;
    }

    #endregion // Открытые методы


    #region Закрытые методы

    /// <summary>
    /// Вызывается после выполнения каждой команды
    /// </summary>
    /// <param name="command">Команда, которая была выполнена</param>
    protected virtual void OnCommandExecuted(CameraCommand command)
    {
        return;
    }

    /// <summary>
    /// Метод выполнения команд
    /// </summary>
    private void ExecuteCommandsLoop()
    {
        try
        {
            // The special queue's handle is first in the array, and a command is taken from it
            // before the base queue is tried, so special commands jump ahead of ordinary ones.
            var handles = new[] { CommandQueueSpecial.GetWaitHandle(), CommandQueueBase.GetWaitHandle() };

            // Основной цикл потока выполнения команд
            while (_isDisposed == false)
            {
                // Ожидание появления сигнала о добавлении новых данных в очередь
                const int INTERVAL = 1_000;
                // The one-second timeout lets the loop re-check _isDisposed even while no commands
                // arrive, so the thread ends at most a second after Dispose.
                if (WaitHandle.WaitAny(handles, INTERVAL) == WaitHandle.WaitTimeout)
                    continue;

                // Выбираем команду из очереди
                var command = CommandQueueSpecial.Dequeue() ?? CommandQueueBase.Dequeue();

                // Очередь пуста
                if (command == null)
                    continue;

                // A failing command is logged and the loop goes on, so one bad command does not
                // stop the commands after it.
                try
                {
                    CommandExecutor.Execute(command);
                }
                catch (Exception e)
                {
                    Logger.LogException(e, "Ошибка выполнения команды");
                }
                finally
                {
                    // Runs after success and after failure alike, so subclasses see every command
                    // that was taken from a queue.
                    OnCommandExecuted(command);
                }
            }
        }
        catch (Exception exc)
        {
            LogHost.LogException(exc, "{7C929B89-3894-4733-992C-D2B7168606DC}");
        }
    }

    #endregion // Закрытые методы


    #region IDisposable

    public virtual void Dispose()
    {
        // Only sets the flag; the loop thread sees it on its next pass, so a command already
        // running may still finish after Dispose returns.
        _isDisposed = true;
        CommandExecutor.Dispose();
    }

    #endregion // IDisposable


    #region События

    /// <summary>
    /// Вызывает событие
    /// </summary>
    /// <param name="eventObj">Событие, которое произошло</param>
    protected virtual void OnNewEvent(RawEvent eventObj)
    {
        NewEvent?.Invoke(this, new EventArg<RawEvent>(eventObj));
    }

    #endregion // События
}
