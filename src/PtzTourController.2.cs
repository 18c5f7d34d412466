/*
 * Drives PTZ camera tours on top of the single-threaded command dispatcher. Tour commands such as
 * get state, start, stop and pause are handled at once in ExecuteCommandAsync and never queued.
 * Capability and preset queries go to the priority queue. Every other manual command pauses the
 * tour and goes into the PtzCommandQueue. A status timer on the plugin dispatcher moves through
 * the tour states by queuing go-to-preset commands, and a one-shot pause timer resumes the tour
 * after manual control. The worker thread clears _currentTourCommand in OnCommandExecuted; a tick
 * that still finds it set logs that the tour is falling behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Gardalor;
using Gardalor.Config;
using Gardalor.IpDevices.Commands;
using Gardalor.IpDevices.Commands.Services;
using Gardalor.IpDevices.PTZ;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Tour;

using CameraCommand = Gardalor.RealTimeFrameProviding.CameraCommand;

public class PtzTourController : CameraCommandDispatcherBase
{
    private const int MaxQueueSize = 6;
    private const int StopCommandDelayMilliseconds = 500;
    private List<PtzTour> _ptzTours;
    private PtzTour _currentTour;
    private int _currentTourStateNum;
    /// <summary>
    /// The go-to-preset command last queued by the tour; it is null once the worker has finished it
    /// or after a stop.
    /// </summary>
    private volatile CameraCommand _currentTourCommand;
    private readonly ITimerHandle _getStatusTimer;
    private readonly ITimerHandle _pauseTimer;
    private readonly PtzCommandQueue _ptzCommandQueue;
    /// <summary>
    /// Set when a stoppable command is queued, together with the tick time at 283; a later stop
    /// command uses them to decide how to send itself.
    /// </summary>
    private bool _lastMainThreadCommandTimeWasRecorded;
    private int _lastMainThreadCommandTickTime;
    /// <summary>
    /// True while a thread-pool work item is sending a stop command; manual commands that arrive
    /// meanwhile are dropped.
    /// </summary>
    private volatile bool _specialThreadIsWorking;

    public List<PtzTour> PtzTours
    {
        get { return _ptzTours; }
        set { _ptzTours = value; }
    }

    public PtzTourController(IPtzController ptzController, List<PtzTour> tours, RotationModes mainStreamRotationMode, RotationModes altStreamRotationMode)
        : base(new PtzCommandExecutor(ptzController, mainStreamRotationMode, altStreamRotationMode), new PtzCommandQueue(MaxQueueSize))
    {
        // The base queue was created as a PtzCommandQueue in the base constructor call, so this
        // cast always succeeds.
        _ptzCommandQueue = (PtzCommandQueue)CommandQueueBase;
        _ptzTours = tours;
        _currentTourStateNum = 0;

        var initialInterval = TimeSpan.FromMilliseconds(1); // делается, чтобы после инициализации таймера первое сообщение пришло сразу

        var timerFactory = ServiceLocator.Default.GetDispatcherTimerFactory();
        _getStatusTimer = timerFactory.CreateTimer(initialInterval, SDKCommon.DefaultPluginDispatcherPriority, OnStatusTimerTick, ServiceLocator.PluginDispatcher);
        // Both timers stay off until a tour is started or paused.
        _getStatusTimer.IsEnabled = false;
        _pauseTimer = timerFactory.CreateTimer(initialInterval, SDKCommon.DefaultPluginDispatcherPriority, OnPauseTimerTick, ServiceLocator.PluginDispatcher);
        _pauseTimer.IsEnabled = false;
        // This goes through the sealed override, so GetCapabilities lands in the priority queue.
        ExecuteCommandAsync(new GetCapabilitiesPtzCommand());
    }

    private void GoToCurrentTourState()
    {
        var tour = _currentTour;
        if (tour == null) return;

        var tourState = tour.States.ElementAt(_currentTourStateNum);
        if (_currentTourCommand == null) // закончилась предыдущая и новую еще не запускали
        {
            var command = new GoToPresetPtzCommand(tourState.PresetNum);
            _currentTourCommand = command;
            // PresetReached is raised right after the command is queued, with the state index; it
            // does not wait for the camera to arrive.
            _ptzCommandQueue.Enqueue(command);

            OnPresetReached(_currentTourStateNum);
        }
        else // закончилась, а новая еще выполняется
        {
            logger.LogError("Обнаружено, что тур не успевает выполняться или пресеты не устанавливаются");
        }
    }

    private void OnStatusTimerTick(object sender, EventArgs e)
    {
        var tour = _currentTour;
        if (tour == null) return;

        var tourState = tour.States.ElementAt(_currentTourStateNum);
        // The interval is set to the stay time of the state being entered, so the next tick comes
        // after that stay. For example, with stays of 10, 20 and 5 seconds starting at 0: the
        // first tick, after 1 ms, moves to state 0 and waits 10 s; the next moves to state 1 and
        // waits 20 s; the next moves to state 2 and waits 5 s; then the index wraps to 0.
        _getStatusTimer.Interval = TimeSpan.FromSeconds(tourState.StayingInterval);
        GoToCurrentTourState();

        if (++_currentTourStateNum == tour.States.Count())
        {
            _currentTourStateNum = 0;
        }
    }

    private void OnPauseTimerTick(object sender, EventArgs e)
    {
        ((ITimerHandle)sender).Stop();
        var tour = _currentTour;
        if (tour == null) return;

        // With Restart the tour begins again from the first state; otherwise it goes on from the
        // index the status timer had reached.
        if (tour.ContinueType == PtzTourContinueType.Restart) _currentTourStateNum = 0;
        GoToCurrentTourState();
        _getStatusTimer.IsEnabled = true;
    }

    private void PauseTourForUserControl()
    {
        var tour = _currentTour;
        if (tour != null) // обработка ручного управления. метод вызывается при любой ручной потылке (кроме Get...)
        {
            _getStatusTimer.IsEnabled = false;
            if (tour.ContinueAfterUserPTZ)
            {
                // Each new manual command restarts the pause countdown, so the tour resumes only
                // after ContinueAfterTime seconds without manual control.
                if (!_pauseTimer.IsEnabled) //first
                {
                    _pauseTimer.Interval = TimeSpan.FromSeconds(tour.ContinueAfterTime);
                    _pauseTimer.Start();
                }
                else
                {
                    _pauseTimer.Stop();
                    _pauseTimer.Start();
                }
            }
            else
            {
                _currentTour = null; // при отсутствии флажка "Продолжать после того, как управление будет передано пользователю" тур уже не продолжается
                OnNewEvent(new PtzTourStateEvent(Guid.Empty));
            }
        }
    }

    protected override void OnCommandExecuted(CameraCommand command)
    {
        // Only the tour's own command is cleared; manual commands never touch _currentTourCommand.
        if (ReferenceEquals(_currentTourCommand, command))
            _currentTourCommand = null;
    }

    public void StartTour(PtzTour tour, int startFromPreset = 0)
    {
        var count = tour.States.Count();
        if (count == 0)
        {
            logger.LogError($"Некорректный тур, нулевое число состояний, идентификатор {tour.Id}, запуск невозможен");
            return;
        }

        // A start index past the end falls back to the first state instead of failing.
        if (startFromPreset >= count)
        {
            logger.LogError($"Некорректное стартовое положение {startFromPreset} при запуске тура {tour.Id}");
            startFromPreset = 0;
        }

        // A 1 ms interval makes the first preset come almost at once; clearing the current command
        // keeps the first tick from logging a leftover command as overdue.
        _getStatusTimer.Interval = TimeSpan.FromMilliseconds(1);
        _currentTourCommand = null;
        _currentTourStateNum = startFromPreset;
        _currentTour = tour;

        _getStatusTimer.Start();

        OnNewEvent(new PtzTourStateEvent(tour.Id));
    }

    public sealed override void ExecuteCommandAsync(CameraCommand command)
    {
        if (command is GetTourStatePtzCommand)
        {
            var tour = _currentTour;
            OnNewEvent(new PtzTourStateEvent(tour != null ? tour.Id : Guid.Empty));
            return;
        }
        if (command is StopTourPtzCommand stopCommand)
        {
            // A Guid.Empty tour ID stops whatever tour is running.
            if (_currentTour != null && (stopCommand.TourId == Guid.Empty || stopCommand.TourId == _currentTour.Id))
            {
                _currentTour = null;
                _pauseTimer.IsEnabled = false;
                _getStatusTimer.IsEnabled = false;
                OnNewEvent(new PtzTourStateEvent(Guid.Empty));
                OnTourStopped();
            }
            return;
        }
        if (command is PauseTourPtzCommand)
        {
            PauseTourForUserControl();
            return;
        }
        if (command is StartTourPtzCommand)
        {
            var startTourCommand = (StartTourPtzCommand)command;
            // Both timers are switched off before the tour lookup, so the running tour's timers
            // stay off even when the requested ID is unknown.
            _pauseTimer.IsEnabled = false;
            _getStatusTimer.IsEnabled = false;
            if (_ptzTours == null)
                throw new ApplicationException("Пустой список туров");

            var selectedTour = _ptzTours.FirstOrDefault(t => t.Id == startTourCommand.TourId);
            if (selectedTour == null)
            {
                logger.LogError($"Неизвестный идентификатор тура {startTourCommand.TourId}, запуск невозможен");
                return;
            }

            StartTour(selectedTour);

            OnTourStarted(selectedTour);
            return;
        }

        if (command is GetCapabilitiesPtzCommand || command is PresetsQueryPtzCommand)
        {
            CommandQueueSpecial.Enqueue(command);
            return;
        }

        // While a thread-pool stop is in progress, other manual commands are dropped here without
        // pausing the tour.
        if (_specialThreadIsWorking) return;

        PauseTourForUserControl(); // если вдруг прервана команда с флагом "Продолжать после того, как управление будет передано пользователю" для всех типов комнад кроме GetTourState, StartTour, StopTour, PauseTour

        if (command is StopPtzCommand)
        {
            // Pending manual and tour commands are dropped so the stop is not left waiting behind
            // them. Stop is sent only if a stoppable command was queued since the last stop;
            // otherwise nothing is sent.
            _ptzCommandQueue.Clear();
            _currentTourCommand = null;
            if (_lastMainThreadCommandTimeWasRecorded)
            {
                if (!queueIdle) // запрос уже выполняется, ждать результата команды не нужно
                {
                    _specialThreadIsWorking = true;
                    _lastMainThreadCommandTimeWasRecorded = false;

                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        try
                        {
                            // The stop is sent no earlier than 500 ms after the last stoppable
                            // command. For example, if that command was queued at tick 10000 and
                            // the stop arrives at 10200, the delay is 300 ms. A negative elapsed
                            // time, as after the tick counter wraps, gives a delay above 500 and
                            // is skipped.
                            var delay = StopCommandDelayMilliseconds - (Environment.TickCount - _lastMainThreadCommandTickTime);
                            if (delay > 0 && delay <= StopCommandDelayMilliseconds)
                                Thread.Sleep(delay);

                            if (!queueIdle) // если запрос все таки выполнился, то дуюлировать не нужно
                            {
                                // This runs on the thread-pool thread, alongside the worker's
                                // current Execute call, and the stop is then also queued so it
                                // runs again after the current command.
                                commandChannel.Execute(command);
                            }
                            _ptzCommandQueue.Enqueue(command);
                        }
                        catch (Exception ex)
                        {
                            logger.LogException(ex, "Ошибка выполнения PTZ-команды в тредпуле");
                        }
                        finally
                        {
                            _specialThreadIsWorking = false;
                        }
                    });
                }
                else
                {
                    // The worker is idle, so the stop is sent straight through the channel,
                    // skipping the queue.
                    commandChannel.Execute(command);
                }
            }
        }
        else
        {
            _ptzCommandQueue.Enqueue(command);
            if (_ptzCommandQueue.LastEnqueuedCommandWasStoppable)
            {
                _lastMainThreadCommandTimeWasRecorded = true;
                _lastMainThreadCommandTickTime = Environment.TickCount;
            }
        }
    }

    public override void Dispose()
    {
        // Timers are stopped before the base disposes the channel, so no later tick can queue tour
        // commands.
        _getStatusTimer.Stop();
        _pauseTimer.Stop();

        base.Dispose();
    }

    public event EventHandler<EventArg<PtzTour>> TourStarted;
    void OnTourStarted(PtzTour ptzTour)
    {
        // The handler is copied to a local so an unsubscribe between the null check and the call
        // cannot cause a null call.
        var tourStarted = TourStarted;
        if (tourStarted != null)
            tourStarted(this, new EventArg<PtzTour>(ptzTour));
    }

    public event EventHandler<EventArg<int>> PresetReached;
    protected virtual void OnPresetReached(int @value)
    {
        var presetReached = PresetReached;
        if (presetReached != null)
        {
            presetReached(this, new EventArg<int>(@value));
        }
    }

    public event EventHandler TourStopped;
    protected virtual void OnTourStopped()
    {
        var handler = this.TourStopped;
        if (handler != null)
            handler(this, new EventArgs());
    }

}
