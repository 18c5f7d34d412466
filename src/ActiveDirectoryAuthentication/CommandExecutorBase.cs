using System;
using System.Collections.Generic;
using System.Threading;
using Gardalor;
using Gardalor.Config;
using Gardalor.IpDevices.Commands;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;
using GisLogging;

namespace ActiveDirectoryAuthentication
{
    /// <summary>
    /// Исполнитель команд
    /// </summary>
    public abstract class CommandExecutorBase : IDisposable
    {
        /// <summary>
        /// Очередь команд приоритетного выполнения
        /// </summary>
        protected readonly DataQueue<CameraCommand> PriorityCommandQueue;

        /// <summary>
        /// Очередь команд штатного выполнения
        /// </summary>
        protected readonly DataQueue<CameraCommand> CommandQueue;

        /// <summary>
        /// Исполнитель
        /// </summary>
        protected readonly CameraSession Camera;

        /// <summary>
        /// Признак того, что экземпляр устарел
        /// </summary>
        private volatile bool _disposed;

        /// <summary>
        /// Логгер
        /// </summary>
        protected readonly ActivityLogger2 Logger;

        /// <summary>
        /// Обработчики событий камеры
        /// </summary>
        private EventHandler<PayloadEventArgs<RawEvent>>? _rawEventHandler;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="camera">Исполнитель</param>
        /// <param name="commandQueue">Очередь команд штатного выполнения</param>
        protected CommandExecutorBase(CameraSession camera, DataQueue<CameraCommand> commandQueue)
        {
            // Created before the worker thread starts so that the thread can log from its first
            // iteration.
            Logger = DirectoryConnectorFactory.WUj0NMvqJe().GetCamerasLogManager();
            CommandQueue = commandQueue;
            // размер очереди приоритетных команд вдвое больше размера штатной очереди
            PriorityCommandQueue = new DataQueue<CameraCommand>(commandQueue.MaxSize * 2, false, false);

            Camera = camera;
            // Camera events are forwarded to subscribers of this executor through OnRawEvent.
            Camera.zVr5tvNixkx(OnCameraRawEvent);

            // создаём фоновый поток
            ThreadWrapper.Run(ProcessCommands, "Command Executor Thread", ThreadUtils.ThreadMaxStackSize);
        }

        /// <summary>
        /// Добавляет команду на исполнение
        /// </summary>
        /// <param name="command">Команда</param>
        public virtual void EnqueueCommand(CameraCommand command)
        {
            CommandQueue.Enqueue(command);
        }

        /// <summary>
        /// Вызывается по завершении выполнения команды
        /// </summary>
        /// <param name="command"></param>
        protected virtual void OnCommandCompleted(CameraCommand command)
        {
        }

        /// <summary>
        /// Процессор команд
        /// </summary>
        /// <param name="args"></param>
        private void ProcessCommands(ThreadArgs args)
        {
            // An exception that escapes this outer try ends the worker thread for good. After
            // that, no further commands from either queue are executed.
            try
            {
                // активируем массивы событий для работы
                WaitHandle[] handles = new WaitHandle[2];
                handles[0] = PriorityCommandQueue.GetWaitHandle(); // приоритетные команды
                handles[1] = CommandQueue.GetWaitHandle(); // штатные команды

                // The 1000 ms wait timeout means cancellation and disposal are noticed within
                // about one second even when no commands arrive.
                while (args.IsNotCanceled && !_disposed)
                {
                    // ждём события
                    if (WaitHandle.WaitAny(handles, 1000) == WaitHandle.WaitTimeout)
                    {
                        continue;
                    }

                    // выбираем команду для выполнения: из "приоритетной" или "штатной" очереди
                    CameraCommand command = PriorityCommandQueue.Dequeue() ?? CommandQueue.Dequeue();

                    // Both queues can be empty after a wake-up, and in that case nothing runs in
                    // this pass.
                    if (command != null)
                    {
                        try
                        {
                            // выполняем команду
                            Camera.Execute(command);
                        }
                        catch (Exception e)
                        {
                            // A failing command is logged and the loop goes on, so one bad command
                            // does not stop later ones.
                            Logger.Error(e, "Command execution error");
                        }
                        finally
                        {
                            // сообщаем, что команда завершила свое выполнение
                            OnCommandCompleted(command);
                        }
                    }
                }
            }
            catch (Exception k)
            {
                // логируем ошибку
                ErrorLogger.LogException(k, "{7C929B89-3894-4733-992C-D2B7168606DC}");
            }
        }

        /// <summary>
        /// Освобождение ресурсов
        /// </summary>
        public virtual void Dispose()
        {
            // Set before the camera is disposed so the worker loop stops taking new commands. A
            // command already executing may still hit the disposed camera.
            _disposed = true;
            // прерываем выполнение
            Camera.Dispose();
        }
        
        protected virtual void OnRawEvent(RawEvent rawEvent)
        {
            // The handler is copied to a local so that a concurrent RemoveRawEventHandler cannot
            // make it null between the check and the call.
            EventHandler<PayloadEventArgs<RawEvent>>? handler = _rawEventHandler;
            handler?.Invoke(this, new PayloadEventArgs<RawEvent>(rawEvent));
        }

        /// <summary>
        /// Подписка на события, полученные от камеры
        /// </summary>
        public void AddRawEventHandler(EventHandler<PayloadEventArgs<RawEvent>> handler)
        {
            // Lock-free subscription. If another thread replaced the handler between the read and
            // CompareExchange, the combine is redone on the newer value, so no subscription is
            // lost.
            var oldEvent = _rawEventHandler;
            EventHandler<PayloadEventArgs<RawEvent>>? currentEvent;
            do
            {
                currentEvent = oldEvent;
                var newEvent = (EventHandler<PayloadEventArgs<RawEvent>>?)Delegate.Combine(currentEvent, handler);
                oldEvent = System.Threading.Interlocked.CompareExchange(ref _rawEventHandler, newEvent, currentEvent);
            }
            while (oldEvent != currentEvent);
        }

        /// <summary>
        /// Отписка от событий, полученных от камеры
        /// </summary>
        public void RemoveRawEventHandler(EventHandler<PayloadEventArgs<RawEvent>> handler)
        {
            // Same compare-and-swap retry as in AddRawEventHandler. Removing a handler that is not
            // subscribed leaves the list unchanged.
            var oldEvent = _rawEventHandler;
            EventHandler<PayloadEventArgs<RawEvent>>? currentEvent;
            do
            {
                currentEvent = oldEvent;
                var newEvent = (EventHandler<PayloadEventArgs<RawEvent>>?)Delegate.Remove(currentEvent, handler);
                oldEvent = System.Threading.Interlocked.CompareExchange(ref _rawEventHandler, newEvent, currentEvent);
            }
            while (oldEvent != currentEvent);
        }

        private void OnCameraRawEvent(object? sender, PayloadEventArgs<RawEvent> e)
        {
            OnRawEvent(e.QbsJENpADgl);
        }
    }
}
