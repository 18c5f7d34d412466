using System;
using System.Threading;
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

/// <summary>
/// Runs queued camera commands one at a time on its own thread, serving the special queue before
/// the base queue.
/// </summary>
public abstract class CameraCommandExecutorBase : IDisposable
	{
		#region Variables

		/// <summary>
		/// Очередь специальных команд.
		/// </summary>
		protected readonly DataQueue<CameraCommand> CommandQueueSpecial;

		/// <summary>
		/// Базовая очередь команд.
		/// </summary>
		protected readonly DataQueue<CameraCommand> CommandQueueBase;

		/// <summary>
		/// Обработчик команд
		/// </summary>
		protected readonly IRawEventSource commandExecutor;

		/// <summary>
		/// Прерывание цикла получения и выполнения команд
		/// </summary>
	    private volatile bool _stopRequested;

		/// <summary>
		///  Объект Log
		/// </summary>
		protected readonly IMcLogMgr logger;

		#endregion Variables

		#region Constructors

		/// <summary>
		/// Создает новый экземпляр типа <c>CameraCommandExecutorBase</c>.
		/// </summary>
		protected CameraCommandExecutorBase(IRawEventSource commandExecutor, DataQueue<CameraCommand> commandQueueBase)
		{
            logger = ApplicationHost.PluginHost.GetCamerasLogManager();

			CommandQueueBase = commandQueueBase;
			// Special queue holds twice the base capacity; for example 6 gives 12.
			CommandQueueSpecial = new DataQueue<CameraCommand>(commandQueueBase.MaxSize * 2, false, false);

            this.commandExecutor = commandExecutor;
			// Re-raises executor events from this object so subscribers see the executor as
			// sender.
			this.commandExecutor.NewEvent += (s, a) => OnNewEvent(a.Value);
			ThreadWrapper.Run(ExecutionFunc, "Command Executor Thread", ThreadUtils.ThreadMaxStackSize);
		}

		#endregion Constructors

		#region Methods

		/// <summary>
		/// Начинает асинхронное выполнение указанной команды.
		/// </summary>
		/// <param name="command">Команда для выполнения.</param>
		public virtual void ExecuteCommandAsync(CameraCommand command)
		{
			// Default path; subclasses can override this and filter or redirect commands.
			CommandQueueBase.Enqueue(command);
		}

		/// <summary>
		/// Вызывается, когда команда выполнена.
		/// Переопределите его, чтобы выполнить пользовательские действия после выполнения команды (например. разблокировать очередь).
		/// </summary>
		/// <param name="command">Команда.</param>
		protected virtual void OnCommandExecuted(CameraCommand command)
		{ }

		/// <summary>
		/// Запуск работы потока обработки команд камере
		/// </summary>
		/// <param name="threadArgs"></param>
		private void ExecutionFunc(ThreadArgs threadArgs)
		{
			try
			{
				var handles = new[] {CommandQueueSpecial.GetWaitHandle(), CommandQueueBase.GetWaitHandle()};

				while (threadArgs.IsNotCanceled && !_stopRequested)
				{
					// A one-second timeout lets the loop recheck the stop flag even when no
					// command arrives.
					var res = WaitHandle.WaitAny(handles, 1000);
					if (res != WaitHandle.WaitTimeout)
					{
						// Special commands always win; when both are signalled only one command
						// runs per wake-up.
						var command = CommandQueueSpecial.Dequeue() ?? CommandQueueBase.Dequeue();
						if (command != null)
						{
							try
							{
                                // An exception from one command is logged and the loop continues
                                // with the next.
                                commandExecutor.Execute(command);
							}
							catch (Exception ex)
							{
                                logger.LogException(ex, "Command execution error");
							}
							finally
							{
								// Runs whether execution succeeded or threw, so subclass flags are
								// always cleared.
								OnCommandExecuted(command);
							}
						}
					}
				}
			}
			catch (Exception exception)
			{
                LogHost.LogException(exception, "{7C929B89-3894-4733-992C-D2B7168606DC}");
			}
		}

		/// <summary>
		/// Выполняет задачи, определенные приложением, связанные с высвобождением или сбросом неуправляемых ресурсов.
		/// </summary>
		public virtual void Dispose()
		{
			// The thread exits within about one wait timeout after this flag is set, not
			// immediately.
			_stopRequested = true;
            commandExecutor.Dispose();
		}

		protected virtual void OnNewEvent(RawEvent eventObj)
		{
			// The local copy guards against a handler unsubscribing between the check and the
			// call.
			var copy = NewEvent;
		    copy?.Invoke(this, new EventArg<RawEvent>(eventObj));
		}

		#endregion Methods

		#region Events

		/// <summary>
		/// Возникает, когда происходит новое событие.
		/// </summary>
		public event EventHandler<EventArg<RawEvent>> NewEvent;

		#endregion Events
	}
