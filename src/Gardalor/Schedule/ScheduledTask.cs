/*
 * Abstract base for a scheduled job. It holds the name, description, start time, id and action
 * list, while subclasses define the schedule through GetPlannedRunDateTime. IsNeedToRunToday asks
 * the subclass for the planned runs around a moment and decides whether the task should run. Run
 * starts a background thread that runs the actions in order for one channel, binding their event
 * and command callbacks to that channel. Serialization hooks make sure a local start time exists
 * after loading.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;
using Gardalor.Action_;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

namespace Gardalor.Schedule
{
    [Serializable]
    [GardalorSerializable]
    public abstract class ScheduledTask : IComparable
    {
        /// <summary>
        /// Not serialized, so a deserialized task has no run in progress. Run sets it and RunFunc
        /// clears it when it ends.
        /// </summary>
        [NonSerialized]
        private ThreadWrapper _runThread;

        /// <summary>
        /// OptionalField lets streams without an id load; the id is then Guid.Empty until SetUniqId
        /// assigns one.
        /// </summary>
        [OptionalField]
        private Guid _id;
        protected bool runEvenAfterTime;
        /// <summary>
        /// Nullable so that OnDeserializedMethod can tell when a stream carried no value.
        /// </summary>
        [OptionalField]
        protected DateTime? localStartDateTime;

        /// <summary>
        /// Read only by OnDeserializedMethod, to fill the local start time when it is absent.
        /// </summary>
        [Obsolete("Устарело от 07.11.2012")]
        private DateTime utcStartDateTime;

        public abstract string DescrForLog { get; }

        public abstract void GetPlannedRunDateTime(DateTime currDt, out DateTime? nextDt, out DateTime? prevDt);

        public Guid Id
        {
            get
            {
                return _id;
            }
        }

        public void SetUniqId()
        {

            _id = Guid.NewGuid();
        }

        #region Private fields

        private string taskName = String.Empty;
        private string taskDescription = String.Empty;

        private List<IAction> actionsToDo = new List<IAction>();

        #endregion

        #region Properties

        public string TaskDescription
        {
            get { return taskDescription; }
            set { taskDescription = value; }
        }

        public string TaskName
        {
            get { return taskName; }
            set { taskName = value; }
        }

        public bool RunEvenAfterTime
        {
            get { return runEvenAfterTime; }
            set { runEvenAfterTime = value; }
        }

        public DateTime LocalStartDateTime
        {
            // Throws if no start time is set; the constructors and OnDeserializedMethod always set
            // one.
            get { return localStartDateTime.Value; }
            set { localStartDateTime = value; }
        }
        #endregion

        protected ScheduledTask()
        {
            localStartDateTime = DateTime.Now;
            _id = Guid.NewGuid();
        }

        protected ScheduledTask(String name, String description)
            : this()
        {
            taskName = name;
            taskDescription = description;
        }
        
        public void AddInterval(double seconds)
        {
            // Shifts the start by the given number of seconds; a negative value moves it earlier.
            localStartDateTime = localStartDateTime.Value.AddSeconds(seconds);
        }

        public int CompareTo(object obj)
        {
            ScheduledTask task = obj as ScheduledTask;
            // Only the time of day is compared, so 07:00 on any date sorts before 08:00 on an
            // earlier date. obj must be a ScheduledTask.
            if (LocalStartDateTime.TimeOfDay > task.LocalStartDateTime.TimeOfDay)
                return 1;
            if (LocalStartDateTime.TimeOfDay < task.LocalStartDateTime.TimeOfDay)
                return -1;
            return 0;
        }

        public override bool Equals(object obj)
        {
            // Objects of different runtime types are never equal. The == below compares
            // references, because obj is typed as object.
            if (!(obj is ScheduledTask) || GetType().GUID != obj.GetType().GUID)
                return false;

            if (this == obj)
                return true;

            return EqualityHelper.AreObjectsTheSame(this, obj);
        }

        public List<IAction> Actions
        {
            get { return actionsToDo; }
            set { actionsToDo = value; }
        }

        /// <summary>
        /// Any run still in progress is interrupted before a new background thread starts for this
        /// channel. actionRan, when given, is called on that thread after each action has run.
        /// </summary>
        public void Run(Guid channelId, Action<IAction> actionRan = null)
        {
            if (_runThread != null)
                _runThread.InterruptAndStop();
            
            // The channel id travels as the thread parameter and is cast back to a Guid in
            // RunFunc.
            _runThread = ThreadWrapper.RunWithParameter(channelId, threadArgs => RunFunc(threadArgs, actionRan), "ScheduledTaskExecutor", ThreadUtils.ThreadMaxStackSize);
        }

        /// <summary>
        /// Проверяет необходимо ли задачу выполнять
        /// </summary>
        /// <param name="currentDateTime">Текущее время</param>
        /// <param name="lastRunDateTime">Время последнего запуска задачи</param>
        /// <returns></returns>
        public bool IsNeedToRunToday(DateTime currentDateTime, DateTime? lastRunDateTime)
        {
            DateTime? prevRunTime;
            DateTime? nextRunTime;
            GetPlannedRunDateTime(currentDateTime, out nextRunTime, out prevRunTime);

            bool isPrevExist = prevRunTime.HasValue;
            bool isNextExist = nextRunTime.HasValue;
            bool wasLaunch = lastRunDateTime.HasValue;

            // A next planned run on the current calendar date means the task should run today.
            if ((isNextExist && ((DateTime)nextRunTime).Date == currentDateTime.Date) &&
                ((TimeSpan)(nextRunTime - currentDateTime)).TotalHours < 24)
                return true;

            // Example: a daily task at 08:00, checked at 10:00 with its last run yesterday at
            // 08:00, gets next tomorrow and previous today. That fails the test above, so the
            // result is true only when RunEvenAfterTime is set, because the last run is older than
            // today's planned one.
            if (!RunEvenAfterTime)
                return false;

            /* Если была кнопка выключения компьютера и уже истек срок запуска задачи */
            if (isPrevExist)
            {
                /* Если еще не было запусков или время последнего запуск раньше требуемого,
                     * то запустить задачу в первый поток*/
                if (!wasLaunch || lastRunDateTime < prevRunTime)
                    return true;
            }
            return false;
        }

        #region Running

        private void RunFunc(ThreadArgs threadArgs, Action<IAction> actionRan)
        {
            try
            {
                var token = threadArgs.CancellationToken;
                var param = threadArgs.Parameter;
                var channelGuid = (Guid)param;
                // One action host and one StateRefreshEvent are created per run and shared by all
                // actions as their trigger.
                var actionHost = ActionHostFactory.Create(channelGuid);

                var cEvent = CoreEvent.CreateChannelEvent(channelGuid, new StateRefreshEvent(),
                                          SystemInitiatorTypes.Empty.GetInitiator(), EventCategories.Infrastructure);

                // Actions run in list order. A failure in one is logged and the loop moves on to
                // the next.
                foreach (var action in actionsToDo)
                {
                    var iaction = action as InternalAction;
                    try
                    {
                        // Cancellation is checked only between actions, so this check does not
                        // stop an action that is already running.
                        if (token.IsCancellationRequested)
                            break;

                        // Internal actions get their dependencies injected and callbacks bound
                        // before Initialize, and receive the core event. Any other action is cast
                        // to ExternalAction, receives the raw event and has its raw commands
                        // compiled before execution. An action of neither kind fails the cast, and
                        // that error is logged like any other.
                        if (iaction != null)
                        {
                            FieldDependenciesInjectorProvider.GetDependenciesInjector().InjectDependencies(iaction);

                            iaction.GenerateEvent =
                                (extEvent, isAlarm) => GenerateEvent(TaskName, TaskDescription, channelGuid, extEvent, isAlarm);
                            iaction.ExecuteCommand =
                                (cmd) => ExecuteCommand(cmd, channelGuid);
                            iaction.Initialize(actionHost);
                            iaction.Run(cEvent);
                        }
                        else
                        {
                            ((ExternalAction)action).GenerateEvent =
                                (extEvent, isAlarm) => GenerateEvent(TaskName, taskDescription ,channelGuid, extEvent, isAlarm);
                            ((ExternalAction)action).ExecuteCommand =
                                (rawCmd) => ExecuteCommand(ChannelCommandConstructor.CompileCommand(rawCmd), channelGuid);
                            ((ExternalAction)action).Initialize(actionHost);
                            ((ExternalAction)action).Run(cEvent.RawEvent);
                        }
                        // Called only when the action ran without throwing.
                        actionRan?.Invoke(action);
                    }
                    catch (ThreadInterruptedException)
                    {
                    }
                    catch (ThreadAbortException)
                    {
                    }
                    catch (Exception ev)
                    {
                        LogHost.LogException(ev, string.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors before the loop, such as a non-Guid parameter or a failed host creation,
                // end the run here.
                LogHost.LogException(ex, "sfgdhdhuiohjbnhfdjh");
            }
            // Cleared so that the next Run call has no thread to interrupt.
            _runThread = null;
        }

        private static void ExecuteCommand(ChannelCommand cmd, Guid channelId)
        {
            // A null command is ignored. Otherwise the command is always retargeted to this
            // channel, and it is dropped when no real-time channel is found.
            if (cmd != null)
            {
                cmd.ChannelId = channelId;
                /* Используем 'true',потому что мы точно знаем, что мы отправляем управляющие команды в локальный канал - не надо тратить время на другие проверки*/
                var channel = VideoServerFacade.GetServerRealTimeCameraChannel(cmd.ChannelId);
                if (channel != null)
                    channel.CommandProcessor.ExecCommand(cmd, true);
            }
        }

        private static void GenerateEvent(string taskName, string taskDescription, Guid channelId, RawEvent extEvent, bool isAlarm)
        {
            // An action that yields no event produces nothing. Otherwise the event is tagged with
            // the task's name and description and sent out as an alarm or an infrastructure event.
            if (extEvent == null)
            {
                return;
            }
            EventInitiator initiator = new SchedulerEventInitiator(taskName, taskDescription);
            var evt = CoreEvent.CreateChannelEvent(channelId, extEvent, initiator,
                                                    isAlarm ? EventCategories.Alarm : EventCategories.Infrastructure);
            VideoServerFacade.DistributeCoreEvent(evt);
        }

        /// <summary>
        /// After this runs, LocalStartDateTime always has a value, and a value marked as UTC has
        /// been turned into local time.
        /// </summary>
        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            // Совместимость со старой версией
            if (!this.localStartDateTime.HasValue)
                localStartDateTime = utcStartDateTime.ToLocalTime();

            // Совместимость с неверной версией
            if (localStartDateTime.Value.Kind == DateTimeKind.Utc)
                localStartDateTime = localStartDateTime.Value.ToLocalTime();
        }

        #endregion

        public ScheduledTask GetCopyWithNewId()
        {
            // The clone gets a fresh id, and the original keeps its own.
            var copy = ObjectCloner.CloneValue<ScheduledTask>(this);
            copy._id = Guid.NewGuid();

            return copy;
        }

    }
}
