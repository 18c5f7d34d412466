using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Config;
using Gardalor.IpDevices.Commands;
using Gardalor.IpDevices.Commands.Services;
using Gardalor.IpDevices.PTZ;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Tour;

/// <summary>
/// Accepts only PTZ commands and routes them: info queries bypass the main queue, tour-control
/// commands drive the tour scheduler, and movement commands pass a priority check before entering a
/// bounded queue.
/// </summary>
public class PtzTourController : CameraCommandExecutorBase
	{
		#region Variables

		/// <summary>
		/// Capacity of the movement queue; the special queue in the base class is sized at twice
		/// this, so 6 gives 12.
		/// </summary>
		private const int PtzCommandQueueMaxSize = 6;
		private readonly PtzTourPlayer _ptzToursManagerServices; // сервис менеджера туров
		private readonly PtzTourScheduler _ptzToursPlayer; // проигрыватель туров
		private readonly PtzPriorityController _ptzCommandsPriorityController; // контроллер
		private readonly PtzCommandQueue _commandQueue;

		/// <summary>
		/// Set while a go-to-preset command from the tour is pending and cleared when any command
		/// finishes executing; volatile because the executor thread clears it.
		/// </summary>
		private volatile bool _ptzGoToPresetCommandIsAdding;
		/// <summary>
		/// Remembers that a stoppable command was queued, so that a later Stop is queued only when
		/// there is motion to stop.
		/// </summary>
		private bool _needsToEnqueueStopPtzCommand;

		#endregion Variables

		#region Constructors

		public PtzTourController(IPtzController ptzController, List<PtzTour> tours, Dictionary<StreamTypes, CameraStreamSettings> streamsSettings)
			: base(new PtzCommandExecutor(ptzController, streamsSettings), new PtzCommandQueue(PtzCommandQueueMaxSize))
			{
				// The base class holds the queue as its base type; the cast keeps typed access to
				// Clear and LastEnqueuedCommandWasStoppable.
				_commandQueue = (PtzCommandQueue) CommandQueueBase;
				var timerScheduler = ApplicationHost.CoreServices.GetDispatcherTimerScheduler();

				// Инициализация сервиса для управления турами
				_ptzToursManagerServices = new PtzTourPlayer(tours);

				// Инициализация проигрывателя туров
				_ptzToursPlayer = new PtzTourScheduler(15000
                    , _ptzToursManagerServices, timerScheduler);
				// Handlers are attached before the capabilities request below is issued.
				_ptzToursManagerServices.TourStateChanged += OnTourStateChanged;
				_ptzToursManagerServices.CurrentTourChanged += OnCurrentTourChanged;

				// Инициализация контроллера для работы с приоритетами PTZ-команд
				_ptzCommandsPriorityController = new PtzPriorityController(timerScheduler);
				_ptzCommandsPriorityController.PriorityLevelChanged += OnPriorityLevelChanged;

				// При создании/пересоздании устройства выполняем команду получения возможностей камеры
				ExecuteCommandAsync(new GetCapabilitiesPtzCommand());
			}

		#endregion Constructors

        public event EventHandler<TourStateEventArgs> TourStateChanged;
        public event EventHandler<TourIdEventArgs> TourIdChanged;

		#region Methods

		/// <summary>
		/// Stops the tour scheduler and priority timers first so they raise no events while the
		/// base stops the worker thread.
		/// </summary>
		public override void Dispose()
			{
				_ptzToursPlayer.Dispose();
				_ptzCommandsPriorityController.Dispose();
				base.Dispose();
			}

		/// <summary>
		/// Non-PTZ commands are dropped silently.
		/// </summary>
		public sealed override void ExecuteCommandAsync(CameraCommand command)
			{
				var ptzCommand = command as PtzCommand;
				if (ptzCommand == null)
					return;

				// Захватываем данные о приоритетах PTZ-команды на случай, если объект Command будет удален
				var priorityLevel = ptzCommand.PtzPriorityLevel;
				// Priority data is read once up front so later branches do not depend on the
				// command object.
				var priorityToken = ptzCommand.PtzPriorityToken;

				// Определяем является ли команда командой получения информации
				var isPtzCommandForGettingInfo =
					command is GetCapabilitiesPtzCommand ||
					command is PresetsQueryPtzCommand ||
					command is PriorityLevelQueryPtzCommand ||
					command is GetTourStatePtzCommand;

				// Определяем, является ли команда командой для управления текущим туром.
				var isPtzCommandForCurrentTourControl =
					command is StartTourPtzCommand ||
					command is StopTourPtzCommand ||
					command is PauseTourPtzCommand;

				// Если команда НЕ является командой получения информации камеры и НЕ является командой управления проигрывателем туров
				if (!isPtzCommandForGettingInfo && !isPtzCommandForCurrentTourControl)
				{
					// Приостанавливаем выполнения туров
                    LogHost.LogDebugMessage(
						"We suspend the execution of tours");

					// Any ordinary command pauses the tour so a manual move is not overridden by
					// the next preset step.
					_ptzToursPlayer.ScheduleResume();
				}

				// Если это команда получения информации о текущих туров или пресетах
				if (isPtzCommandForGettingInfo)
				{
					// Выполняется команда типа запроса информации.
                    LogHost.LogDebugMessage(
						"We carry out an informational request (for example, Ptzcapabilities)");

					// Queries skip the priority check, so any client can always read state.
					ExecutePtzQueryCommand(ptzCommand);
				}
				else if (isPtzCommandForCurrentTourControl)
				{
					// Управляем проигрывателем туров
                    LogHost.LogDebugMessage(string.Format("We perform the command {0}", ptzCommand));
					ExecutePtzTourPlayerCommand(ptzCommand);
				}
				else
				{
					// Выполняем команды которые не являются командой получения информации и командой управления проигрывателем туров

					// Проверяем приоритет, если команда не проходит по приоритету, не передаём её дальше
					if (!_ptzCommandsPriorityController.ShouldProcess(priorityLevel, priorityToken))
					{
						// Rejected commands are logged only; they are not queued and do not touch
						// the priority timers.
						LogHost.LogDebugMessage(String.Format(
							"We interrupt the execution of the team {0}because " +
							"its priority is lower than the currently recorded on the server", ptzCommand));
						return;
					}

                    LogHost.LogDebugMessage(
						String.Format("Command execution {0}", ptzCommand));

					// The accepted command's level and token become current, so competing
					// lower-priority clients are blocked until the timers expire.
					_ptzCommandsPriorityController.UpdatePriorityLevel(priorityLevel, priorityToken);

					// Перезапускаем таймеры контроллера приоритетов
					_ptzCommandsPriorityController.RestartTimers();

					// Приостанавливаем выполнения туров
					_ptzToursPlayer.ScheduleResume();

					// Сбрасываем очередь команд
					if (command is StopPtzCommand)
					{
						// Stop discards any queued moves so the camera does not keep acting on
						// stale commands.
						_commandQueue.Clear();
						_ptzGoToPresetCommandIsAdding = false;

						// A Stop with no preceding stoppable command only clears the queue and is
						// not sent.
						if (!_needsToEnqueueStopPtzCommand) return;

						_needsToEnqueueStopPtzCommand = false;
						_commandQueue.Enqueue(command);
						return;
					}

					_commandQueue.Enqueue(command);

					// Checked after enqueueing, so it reflects the command just added.
					if (_commandQueue.LastEnqueuedCommandWasStoppable)
					{
						_needsToEnqueueStopPtzCommand = true;
					}
				}
			}

		/// <summary>
		/// Запуск тура.
		/// </summary>
		/// <param name="tourId">Идентификатор запускаемого тура.</param>
		/// <param name="maxPriorityPtzCommandInQueue">Не-TTS приоритет команды с наивысшим приоритетом в очереди.</param>
		/// <param name="ptzGoToPresetCommandIsAlreadyInQueue">Признак наличия в очереди техничевских команд с более высоким приоритетом.</param>
		public void StartTour(Guid tourId, int maxPriorityPtzCommandInQueue, bool ptzGoToPresetCommandIsAlreadyInQueue = false)
			{
				try
				{
					// On failure the start is retried once with priority 0; a second failure is
					// only logged.
					_ptzToursPlayer.StartTour(tourId, maxPriorityPtzCommandInQueue, ptzGoToPresetCommandIsAlreadyInQueue);
				}
				catch (GardalorException ex1)
				{
					try
					{
						// Повторяем запуск тура с нулевым приоритетом
						_ptzToursPlayer.StartTour(tourId, 0, ptzGoToPresetCommandIsAlreadyInQueue);

                        // The first failure is logged only after the retry succeeds.
                        logger.LogError(ex1.Message);
					}
					catch (GardalorException ex2)
					{
                        logger.LogError(ex2.Message);
					}
				}
			}

		/// <summary>
		/// Any finished command, not only a go-to-preset, clears the pending flag so the next tour
		/// step can be queued.
		/// </summary>
		protected override void OnCommandExecuted(CameraCommand command)
			{
				if (_ptzGoToPresetCommandIsAdding)
				{
					_ptzGoToPresetCommandIsAdding = false;
				}
			}

		/// <summary>
		/// Выполняет PTZ-запрос (запрос возможностей, запрос пресетов)
		/// </summary>
		/// <param name="ptzCommand">Команда для выполнения.</param>
		private void ExecutePtzQueryCommand(PtzCommand ptzCommand)
			{
				// Если пришел GetPriorityLevel, то отварим текущий приоритет
				if (ptzCommand is PriorityLevelQueryPtzCommand)
				{
					SendPriorityLevelState();
				}

				// Если пришел GetCapabilities или GetPresets, то выполняем команду вне очереди (создаем отдельную очередь (в базовом классе))
				if (ptzCommand is GetCapabilitiesPtzCommand ||
					ptzCommand is PresetsQueryPtzCommand)
				{
					// The special queue is drained before the base queue, so these run ahead of
					// queued moves.
					CommandQueueSpecial.Enqueue(ptzCommand);
				}

				// Если пришел GetTourState, то отсылаем текущее состояние тура
				if (ptzCommand is GetTourStatePtzCommand)
				{
					SendTourState();
				}
			}

		/// <summary>
		/// Выполняет команду для управления проигрывателем туров.
		/// </summary>
		/// <param name="ptzCommand"></param>
		private void ExecutePtzTourPlayerCommand(PtzCommand ptzCommand)
			{
				// Если пришел StopTour, то выполняем команду вне очереди
				if (ptzCommand is StopTourPtzCommand stopTourCommand && (stopTourCommand.TourId == Guid.Empty || stopTourCommand.TourId == _ptzToursManagerServices.CurrentTourId))
				{
                    // Stop halts the scheduler's timers at once rather than going through the
                    // command queue.
                    _ptzToursPlayer.StopTimers();
				}

				// Если пришел PauseTour, то выполняем команду вне очереди
				if (ptzCommand is PauseTourPtzCommand)
				{
                    _ptzToursPlayer.ScheduleResume();
				}

				// Если пришел StartTour, то выполняем команду с игнорированием приоритетов
				var ptzStartTourCommand = ptzCommand as StartTourPtzCommand;
				if (ptzStartTourCommand != null)
				{
					// A Technical-level probe that fails means a higher-priority command is
					// active, which is passed on as a flag.
					var ptzCommandsPriorityContrillerIsReady =
						_ptzCommandsPriorityController.ShouldProcess(PtzPriorityLevel.Technical, Guid.Empty);

					var ptzGoToPresetCommandIsAlreadyInQueue = !ptzCommandsPriorityContrillerIsReady;

					// Tour start requests always use priority 0.
					StartTour(
						ptzStartTourCommand.TourId, // Идентификатор тура
						0,
						ptzGoToPresetCommandIsAlreadyInQueue);
				}
			}

		/// <summary>
		/// Отсылаем текущий уровень приоритетов
		/// </summary>
		private void SendPriorityLevelState()
			{
				// Получаем текущее состояние приоритета
				var priorityLevel = _ptzCommandsPriorityController.CurrentPtzPriorityLevel;
				// Token identifying the holder of the current priority level.
				var id = _ptzCommandsPriorityController.CurrentPtzToken;

				// отсылаем текущее состояние по приоритетам команды
				var ptzPriorityLevelStateEvent = new PtzPriorityLevelStateEvent(priorityLevel, id);

				// отсылаем пользователю
				OnNewEvent(ptzPriorityLevelStateEvent);
			}

		/// <summary>
		/// Отсылаем текущее состояние тура
		/// </summary>
		private void SendTourState()
			{
				// Получаем идентификатор текущего тура
				var currentTourId = _ptzToursManagerServices.CurrentTourId;

				// Отправляем текущее состояние плеера туров
				var ptzTourStateEvent = new PtzTourStateEvent(currentTourId);
				OnNewEvent(ptzTourStateEvent);
			}

		/// <summary>
		/// Запускаем пресет
		/// </summary>
		private void OnTourStateChanged(object sender, TourStateEventArgs ptzTourPlayerEventArgs)
			{
				// Отсылаем текущее состояние
                TourStateChanged?.Invoke(sender, ptzTourPlayerEventArgs);

				// If the previous preset move has not finished, this step is skipped rather than
				// queued behind it.
				if (_ptzGoToPresetCommandIsAdding)
				{
                    logger.LogError("It was found that the tour does not have time to run or presets are not installed.");
					return;
				}

				_ptzGoToPresetCommandIsAdding = true;

				var goToPresetPtzCommand = new GoToPresetPtzCommand(ptzTourPlayerEventArgs.TourState.PresetNum);
				// Goes straight into the queue without a priority check.
				_commandQueue.Enqueue(goToPresetPtzCommand);
			}

		/// <summary>
		/// Текущий тур был изменён
		/// </summary>
		private void OnCurrentTourChanged(object sender, TourIdEventArgs ptzToursUpdateEventArgs)
			{
				// Отправляем клиенту состояние тура
				SendTourState();

				TourIdChanged?.Invoke(sender, ptzToursUpdateEventArgs);
			}

		/// <summary>
		/// Уровень приоритета был обновлен
		/// </summary>
		private void OnPriorityLevelChanged(object sender, EventArgs e)
			{
				// Отсылаем обновление приоритета
				SendPriorityLevelState();
			}

		#endregion Methods
	}
