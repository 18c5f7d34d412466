using System;
using System.Collections.Generic;
using System.Threading;
using Gardalor;
using Gardalor.Config;
using Gardalor.IpDevices.Commands;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Tour;
using GisLogging;

namespace ActiveDirectoryAuthentication
{
    /// <summary>
    /// Исполнитель команд
    /// </summary>
    public class PtzCommandExecutor : CommandExecutorBase
    {
        /// <summary>
        /// Табло туров
        /// </summary>
        private readonly TourController _tourController;

        /// <summary>
        /// Бегунок туров
        /// </summary>
        private readonly TourRunner _tourRunner;

        /// <summary>
        /// Привелегии PTZ
        /// </summary>
        private readonly PtzOperatorPriority _operatorPriority;

        /// <summary>
        /// Очередь команд штатного выполнения (type cast of base class)
        /// </summary>
        private readonly PtzCommandQueue _ptzQueue;

        /// <summary>
        /// Признак того, что отправлена команда вернуться к пресету запущенного и не завершенного тура
        /// </summary>
        private volatile bool _returningToPreset;

        /// <summary>
        /// Признак того, что запущена команда ручного управления PTZ ("Джойстик")
        /// </summary>
        private bool _manualControlActive;

        /// <summary>
        /// Обработчики изменения состояния тура
        /// </summary>
        private EventHandler<TourStateChangedEventArgs>? _tourStepHandler;

        /// <summary>
        /// Обработчики смены тура
        /// </summary>
        private EventHandler<TourChangedEventArgs>? _tourStateHandler;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="connection">Камера</param>
        /// <param name="tours">Туры на камере</param>
        /// <param name="streamSettings">Настройки камеры</param>
        public PtzCommandExecutor(CameraConnection connection, List<PtzTour> tours, Dictionary<StreamTypes, CameraStreamSettings> streamSettings) : base(new CameraChannel(connection, streamSettings), new PtzCommandQueue(6))
        {
            // приводим базовую очередь к очереди PTZ-команд
            _ptzQueue = (PtzCommandQueue)CommandQueue;

            // планировщик команд
            CommandScheduler scheduler = DirectoryConnectorFactory.z9I0cNhG2l().GetDispatcherTimerScheduler();

            // табло туров
            _tourController = new TourController(tours);

            // бегунок туров
            _tourRunner = new TourRunner(15000, _tourController, scheduler);

            // подписываемся на событие смены тура
            _tourController.TourChanged += OnTourChanged;

            // подписываемся на событие изменения состояния тура
            _tourController.TourStateChanged += OnTourStateChanged;

            // stores permissions PTZ
            _operatorPriority = new PtzOperatorPriority(scheduler);

            // при очередном изменении привилегий
            _operatorPriority.PriorityChanged += OnPriorityChanged;

            // запрашиваем возможности PTZ камеры
            EnqueueCommand(new GetCapabilitiesPtzCommand());
        }

        /// <summary>
        /// Подписка на изменение состояния тура
        /// </summary>
        public void AddTourStepHandler(EventHandler<TourStateChangedEventArgs> handler)
        {
            // Compare-and-swap retry loop, the same pattern as the raw event subscription in the
            // base class.
            var oldEvent = _tourStepHandler;
            EventHandler<TourStateChangedEventArgs>? currentEvent;
            do
            {
                currentEvent = oldEvent;
                var newEvent = (EventHandler<TourStateChangedEventArgs>?)Delegate.Combine(currentEvent, handler);
                oldEvent = System.Threading.Interlocked.CompareExchange(ref _tourStepHandler, newEvent, currentEvent);
            }
            while (oldEvent != currentEvent);
        }

        /// <summary>
        /// Отписка от изменения состояния тура
        /// </summary>
        public void RemoveTourStepHandler(EventHandler<TourStateChangedEventArgs> handler)
        {
            var oldEvent = _tourStepHandler;
            EventHandler<TourStateChangedEventArgs>? currentEvent;
            do
            {
                currentEvent = oldEvent;
                var newEvent = (EventHandler<TourStateChangedEventArgs>?)Delegate.Remove(currentEvent, handler);
                oldEvent = System.Threading.Interlocked.CompareExchange(ref _tourStepHandler, newEvent, currentEvent);
            }
            while (oldEvent != currentEvent);
        }

        /// <summary>
        /// Подписка на смену тура
        /// </summary>
        public void AddTourStateHandler(EventHandler<TourChangedEventArgs> handler)
        {
            // Compare-and-swap retry loop, the same pattern as the raw event subscription in the
            // base class.
            var oldEvent = _tourStateHandler;
            EventHandler<TourChangedEventArgs>? currentEvent;
            do
            {
                currentEvent = oldEvent;
                var newEvent = (EventHandler<TourChangedEventArgs>?)Delegate.Combine(currentEvent, handler);
                oldEvent = System.Threading.Interlocked.CompareExchange(ref _tourStateHandler, newEvent, currentEvent);
            }
            while (oldEvent != currentEvent);
        }

        /// <summary>
        /// Отписка от смены тура
        /// </summary>
        public void RemoveTourStateHandler(EventHandler<TourChangedEventArgs> handler)
        {
            var oldEvent = _tourStateHandler;
            EventHandler<TourChangedEventArgs>? currentEvent;
            do
            {
                currentEvent = oldEvent;
                var newEvent = (EventHandler<TourChangedEventArgs>?)Delegate.Remove(currentEvent, handler);
                oldEvent = System.Threading.Interlocked.CompareExchange(ref _tourStateHandler, newEvent, currentEvent);
            }
            while (oldEvent != currentEvent);
        }

        /// <summary>
        /// Освобождение ресурсов
        /// </summary>
        public override void Dispose()
        {
            // The tour runner and the priority timers are disposed before the camera, so their
            // scheduled callbacks stop before the base class disposes the camera.
            _tourRunner.Dispose();
            _operatorPriority.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Добавляет команду на исполнение
        /// </summary>
        /// <param name="command">Команда</param>
        public override sealed void EnqueueCommand(CameraCommand command)
        {
            // Commands that are not PTZ commands are dropped without any log entry.
            if (!(command is PtzCommand ptzCommand))
            {
                return;
            }

            PtzPriorityLevel level = ptzCommand.PtzPriorityLevel;
            Guid token = ptzCommand.PtzPriorityToken;

            // an informational request (like GetCapabilities)
            bool isInfoCommand = command is GetCapabilitiesPtzCommand || command is PresetsQueryPtzCommand || command is PriorityLevelQueryPtzCommand || command is GetTourStatePtzCommand;

            // an tour requests (we terminate the execution of the tour at the start of any other query)
            bool isTourCommand = command is StartTourPtzCommand || command is StopTourPtzCommand || command is PauseTourPtzCommand;

            // Every control command pauses the running tour here, before the priority check. This
            // means a command that is rejected further down still pauses the tour.
            if (!isInfoCommand && !isTourCommand)
            {
                ErrorLogger.LogDebug("We suspend the execution of tours");

                // приостанавливаем выполнение тура
                _tourRunner.ScheduleResume();
            }

            // Informational requests bypass the operator priority check completely.
            if (isInfoCommand)
            {
                ErrorLogger.LogDebug("We carry out an informational request (for example, Ptzcapabilities)");

                HandleInfoCommand(ptzCommand);

                return;
            }

            // Tour commands also bypass the priority check. Whether a tour actually starts is
            // decided in HandleTourCommand.
            if (isTourCommand)
            {
                ErrorLogger.LogDebug(string.Format("We perform the command {0}", ptzCommand));

                // tour requests (immediately)
                HandleTourCommand(ptzCommand);

                return;
            }
            
            // From here on only control commands remain. They run only if this level and token may
            // take over the camera now.
            if (!_operatorPriority.CanAcquire(level, token))
            {
                // Игнорируем выполнение недостаточно приоритетных команд
                ErrorLogger.LogDebug(string.Format("We interrupt the execution of the team {0}" + 
                    "because its priority is lower than the currently recorded on the server",   ptzCommand));

                return;
            }

            ErrorLogger.LogDebug(string.Format("Command execution {0}", ptzCommand));
            
            // A successful command refreshes the set time and restarts both countdowns, so the
            // holder keeps control for as long as it keeps sending commands.
            _operatorPriority.SetPriority(level, token);
            _operatorPriority.ResetTimers();

            // приостанавливаем тур
            _tourRunner.ScheduleResume();

            // Pending queued moves are discarded so that the stop takes effect as soon as
            // possible. The clear happens even when the stop itself is not sent.
            if (command is StopPtzCommand)
            {
                // дает команду на немедленную остановку камеры (т.е. не ждет выполнения предыдущей команды, что бы
                // остановить камеру как можно быстрее
                _ptzQueue.Clear();
                _returningToPreset = false;

                // команду останова отправляем, только если было ручное управление
                if (!_manualControlActive)
                {
                    return;
                }

                _manualControlActive = false;
                // The stop is queued only once per manual session, because the flag is reset
                // first.
                _ptzQueue.Enqueue(command);
            }
            else
            {
                _ptzQueue.Enqueue(command);

                // ручное управление (джойстик)
                if (_ptzQueue.OD4n9tpkeZ())
                {
                    _manualControlActive = true;
                }
            }
        }

        /// <summary>
        /// Запускает тур по идентификатору с возможностью задать старт с заданной позиции перед началом тура
        /// </summary>
        /// <param name="tourId">Идентификатор тура</param>
        /// <param name="presetNumber">Номер пресета</param>
        /// <param name="updateOnly">Признак того, что тур не запускать, а обновить его и запомнить (при переключении на тур
        /// без желания запускать, тур запущен не будет)</param>
        public void StartTour(Guid tourId, int presetNumber, bool updateOnly = false)
        {
            // сначала пытаемся запустить тур с заданного пресета,
            // при ошибке - пробуем запустить его без указания пресета
            try
            {
                // If starting from the requested preset fails, the tour is retried with preset 0.
                // The first error message is logged only when this retry succeeds.
                _tourRunner.StartTour(tourId, presetNumber, updateOnly);
            }
            catch (GardalorException x)
            {
                // We try not to move to preset
                try
                {
                    _tourRunner.StartTour(tourId, 0, updateOnly);
                    Logger.Error(x.Message);
                }
                catch (GardalorException v)
                {
                    Logger.Error(v.Message);
                }
            }
        }

        /// <summary>
        /// The flag is cleared after any completed or failed command, not only after the
        /// go-to-preset command. A later tour step can therefore enqueue its preset again.
        /// </summary>
        protected override void OnCommandCompleted(CameraCommand command)
        {
            // если эта обратная команда возврата к пресету
            if (_returningToPreset)
            {
                _returningToPreset = false;
            }
        }

        /// <summary>
        /// Обрабатывает информационные команды до их исполнения
        /// </summary>
        /// <param name="command">Команда</param>
        private void HandleInfoCommand(PtzCommand command)
        {
            // level of priority
            if (command is PriorityLevelQueryPtzCommand)
            {
                // The priority level and tour state are answered at once with events, without
                // going through the camera.
                RaisePriorityLevelState();
            }

            // запросы возможностей и пресетов
            if (command is GetCapabilitiesPtzCommand || command is PresetsQueryPtzCommand)
            {
                // high priority
                PriorityCommandQueue.Enqueue(command);
            }

            // request a tour state
            if (command is GetTourStatePtzCommand)
            {
                RaiseTourState();
            }
        }

        /// <summary>
        /// Обрабатывает команды, которые выполняются немедленно, без ожидания выполнения своих предшественников
        /// </summary>
        /// <param name="command">Команда выполнения тура</param>
        private void HandleTourCommand(PtzCommand command)
        {
            if (command is StopTourPtzCommand stopCommand && (stopCommand.TourId == Guid.Empty || stopCommand.TourId == _tourController.CurrentTourId))
            {
                _tourRunner.StopTimers();
            }

            if (command is PauseTourPtzCommand)
            {
                _tourRunner.ScheduleResume();
            }

            if (command is StartTourPtzCommand startCommand)
            {
                // признак того, что технические команды сейчас не разрешены
                bool updateOnly = !_operatorPriority.CanAcquire(PtzPriorityLevel.Technical, Guid.Empty);

                StartTour(startCommand.TourId, 0, updateOnly);
            }
        }

        /// <summary>
        /// Выдает событие - обновление привелегии PTZ
        /// </summary>
        private void RaisePriorityLevelState()
        {
            PtzPriorityLevel level = _operatorPriority.GetCurrentLevel();
            Guid token = _operatorPriority.GetCurrentToken();
            OnRawEvent(new PtzPriorityLevelStateEvent(level, token));
        }

        /// <summary>
        /// Выдает событие - обновление состояния бегунка
        /// </summary>
        private void RaiseTourState()
        {
            OnRawEvent(new PtzTourStateEvent(_tourController.CurrentTourId));
        }

        /// <summary>
        /// Начат запуск нового тура
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTourStateChanged(object sender, TourStateChangedEventArgs e)
        {
            // Subscribers are told about the new step before the preset command is queued.
            _tourStepHandler?.Invoke(sender, e);

            // While the previous go-to-preset has not completed, further steps queue nothing, so
            // commands for slow steps do not pile up.
            if (_returningToPreset)
            {
                Logger.Error("It was found that the tour does not have time to run or presets are not installed.");
                return;
            }

            // возвращаемся к пресету тура
            _returningToPreset = true;
            var goToPreset = new GoToPresetPtzCommand(e.State.PresetNum);
            // The preset command goes to the normal queue with no priority check and without
            // pausing the tour.
            _ptzQueue.Enqueue(goToPreset);
        }

        /// <summary>
        /// Произошла смена тура
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTourChanged(object sender, TourChangedEventArgs e)
        {
            // The tour state event is raised before the tour change handlers are called.
            RaiseTourState();

            _tourStateHandler?.Invoke(sender, e);
        }

        // при очередном изменении привилегий оповещаем всех об этом
        private void OnPriorityChanged(object? sender, EventArgs e)
        {
            RaisePriorityLevelState();
        }
    }
}
