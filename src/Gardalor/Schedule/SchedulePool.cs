/*
 * Runs one channel's scheduled tasks from a per-day pool served by a background thread. The
 * constructor deep-clones the task list and, if it is not empty, loads the shared last-run record
 * from a file. StartTasksFromPoolIfNeed rebuilds today's pool on a new day, moves queued tasks
 * into it and starts the worker thread when none is alive. The worker scans the pool every 100 ms
 * under _lockObj and hands due tasks to TryStartFirstTaskFromList, which runs them, records the
 * run time and reschedules or drops them. Last-run times sit in a static dictionary keyed by
 * channel id, shared by all pools and guarded by its own lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.Action_;
using Gardalor.Util;
using Localization;

namespace Gardalor.Schedule
{
    public class SchedulePool : ISchedulePool
    {
        /// <summary>
        /// Guards _dayTaskPool and _addedTasks, which the worker thread and public callers both
        /// touch.
        /// </summary>
        private readonly object _lockObj = new object();
        private readonly List<ScheduledTask> _taskList;
        /// <summary>
        /// Tasks that must still run today, kept sorted with List.Sort; the worker relies on this
        /// order when it scans by start time.
        /// </summary>
        private readonly List<ScheduledTask> _dayTaskPool = new List<ScheduledTask>();
        /// <summary>
        /// Tasks queued by AddTask or AddTaskIfNeeded. Those not due today stay here and are
        /// checked again on each StartTasksFromPoolIfNeed call.
        /// </summary>
        private readonly List<ScheduledTask> _addedTasks = new List<ScheduledTask>();
        /// <summary>
        /// Channel id mapped to per-task last start times in UTC, shared by every pool in the
        /// process and saved to SchedulePoolConfFilePath. It stays null until LoadTime or
        /// PreparePool creates it.
        /// </summary>
        private static Dictionary<Guid, SchedulePoolLastTime> _lastTimePoolUpdated = null;
        private static readonly object LastTimePoolUpdatedLock = new object();

        private Thread _taskPoolManager;
        /// <summary>
        /// The day pool is rebuilt once this marker's date has passed. For example, a pool built at
        /// 10:00 on day D sets the marker to D+1 10:00, so the next rebuild happens on the first
        /// call after midnight.
        /// </summary>
        private DateTime _timeMarker;
        private volatile bool _terminated;
        private readonly Guid _channelId;
        /// <summary>
        /// Window after a planned start in which a run counts as on time. With an 08:00:00 plan, a
        /// check at 08:00:07 runs by timer; a check at 08:00:12 runs only if RunEvenAfterTime is
        /// set.
        /// </summary>
        private const int DiffTimeToRunInSeconds = 10;
        private readonly IMcLogger _logger;

        public event Action<ISendScheduledReportAction> ReportGenerationDue;   

        /// <summary>
        /// With an empty task list the constructor skips logging and loading the last-run record.
        /// The two log strings are prefixes to which one line per task is appended.
        /// </summary>
        public SchedulePool(Guid channelId, List<ScheduledTask> tasks, string loggerName, string logAllTasks, string logLoadTime)
        {
            _channelId = channelId;
            _taskList = ObjectCloner.DeepClone(tasks);
            _timeMarker = DateTime.UtcNow;
            _logger = LogHost.GetLogger2(loggerName);
            if (!_taskList.Any())
            {
                return;
            }
            LogAllTasks(logAllTasks);
            LoadTime(logLoadTime);
        }

        /// <summary>
        /// Runs the task when it is within the on-time window or is late but allowed to run,
        /// provided it has not already started since its last planned start. Either way, it then
        /// moves LocalStartDateTime to the next planned start or drops the task from today's pool.
        /// It returns true only when the task was run.
        /// </summary>
        public bool TryStartFirstTaskFromList(DateTime nowDt, ScheduledTask firstTask, Dictionary<ScheduledTask, DateTime> timesForChannels)
        {
            var canRunByTime = false;
            var isTimeTask = false;
            DateTime? nextPlannedStart;
            DateTime? lastPlannedStart;
            firstTask.GetPlannedRunDateTime(nowDt, out nextPlannedStart, out lastPlannedStart);
            var lastTimeStarted = GetLastTimeStarted(timesForChannels, firstTask);
            // lastTimeStarted is in local time, matching the planned times worked out from local
            // nowDt. For example, an 08:00 plan with a recorded start at 08:00:03 counts as
            // already run. Without both values the task never counts as already run.
            var alreadyRun = lastTimeStarted.HasValue && lastPlannedStart.HasValue &&
                             lastTimeStarted.Value > lastPlannedStart.Value;
            if (lastPlannedStart.HasValue)
            {
                if ((nowDt - lastPlannedStart.Value).TotalSeconds < DiffTimeToRunInSeconds && !alreadyRun)
                {
                    isTimeTask = true;
                }
            }
            // This covers a missed window, such as the service starting at 08:30 for an 08:00
            // task. If there is no previous planned start, a RunEvenAfterTime task runs whenever
            // it is reached here.
            if (!isTimeTask && firstTask.RunEvenAfterTime && !alreadyRun)
            {
                canRunByTime = true;
            }
            if (isTimeTask || canRunByTime)
            {
                //run task
                string paramStr = $"The task is sent to execution: Name = '{firstTask.TaskName}' (id: {firstTask.Id})" +
                       $";Local start time = \"{nowDt.TimeOfDay:hh\\:mm\\:ss}\"";
                paramStr += isTimeTask ? ";Start by timer" : "";
                paramStr += canRunByTime ? ";Start due to late" : "";
                paramStr += lastTimeStarted.HasValue ? $";Previous launch: {lastTimeStarted.Value}" : "";
                paramStr += lastPlannedStart.HasValue ? $";Previous planned: {lastPlannedStart.Value}" : "";
                paramStr += nextPlannedStart.HasValue ? $";Next scheduled: {nextPlannedStart.Value}" : "";
                _logger?.LogInfo(paramStr);
                // Each report action on the task raises ReportGenerationDue once, on the task's run
                // thread after the action has run, so the report takes the period its Run set.
                firstTask.Run(_channelId, action =>
                {
                    if (action is ISendScheduledReportAction)
                        ReportGenerationDue?.Invoke(action as ISendScheduledReportAction);
                });
                // Records the start in the shared dictionary and the file on a thread-pool thread,
                // so the worker does not wait on file I/O.
                SaveTime(firstTask);
            }

            //Set next planned start of the task
            if (nextPlannedStart.HasValue && firstTask.LocalStartDateTime != nextPlannedStart.Value)
            {
                firstTask.LocalStartDateTime = nextPlannedStart.Value;
                if (nextPlannedStart.Value.Date == nowDt.Date)//next start is still today
                {
                    _logger?.LogInfo($"At the task '{firstTask.TaskName}' (id: {firstTask.Id}) Changed date-time launch: " +            $"today at \"{firstTask.LocalStartDateTime.TimeOfDay:hh\\:mm\\:ss}\"");
                    _dayTaskPool?.Sort();
                }
            }
            //Remove the task out of dayTaskPool, when it is no longer needed to run today only, and set in the morning
            if (!nextPlannedStart.HasValue || nextPlannedStart.Value.Date > nowDt.Date)
            {
                _logger?.LogInfo($"Remove the task '{firstTask.TaskName}' (id: {firstTask.Id}) From the queue, because today it is no longer necessary to perform");
                _dayTaskPool?.Remove(firstTask);
            }
            return isTimeTask || canRunByTime;
        }

        /// <summary>
        /// The task waits in _addedTasks until the next StartTasksFromPoolIfNeed call moves it into
        /// the day pool. Unlike AddTaskIfNeeded, this method does not check for duplicates.
        /// </summary>
        public void AddTask(ScheduledTask task)
        {
            lock (_lockObj)
            {
                _logger?.LogInfo($"Add a task to the queue for execution: name: {task.TaskName}, id: {task.Id}, start: " +
                                                    $"{task.LocalStartDateTime}, runEvenAfterTime: {task.RunEvenAfterTime}, descr: {task.DescrForLog}");
                _addedTasks.Add(task);
            }
        }

        /// <summary>
        /// Skips a task that either list already holds, as judged by ScheduledTask's Equals.
        /// </summary>
        public void AddTaskIfNeeded(ScheduledTask task)
        {
            lock (_lockObj)
            {
                if (_dayTaskPool.Contains(task) || _addedTasks.Contains(task))
                {
                    return;
                }
                _addedTasks.Add(task);
            }
        }

        /// <summary>
        /// List.Remove removes only the first match from each list.
        /// </summary>
        public void RemoveTask(ScheduledTask task)
        {
            lock (_lockObj)
            {
                _logger?.LogInfo($"We delete the task out of the queue: name: {task.TaskName}, id: {task.Id}");
                _dayTaskPool.Remove(task);
                _addedTasks.Remove(task);
            }
        }

        /// <summary>
        /// When no worker is alive, this method rebuilds the pool on a new day, moves queued tasks
        /// in, and starts a worker if the pool is not empty and Terminate has not been called. When
        /// a worker is alive, it only moves queued tasks. The worker exits once the pool empties,
        /// so a later call is needed to start it again.
        /// </summary>
        public void StartTasksFromPoolIfNeed()
        {
            if (_taskPoolManager == null || !_taskPoolManager.IsAlive)
            {
                lock (_lockObj)
                {
                    var now = DateTime.Now;
                    if (_timeMarker.Date < now || _timeMarker.TimeOfDay > now.TimeOfDay) //preparing new day pool first time or another day
                    {
                        PreparePool(now);
                        _timeMarker = now.AddDays(1);
                    }
                    ReplaceFromAddedTasksToDayTaskPool(now);
                    if (!_dayTaskPool.Any())//EmptyPool
                    {
                        return;
                    }
                    if (_terminated)
                    {
                        return;
                    }
                }
                _taskPoolManager = new Thread(StartTaskFromPool)
                {
                    IsBackground = true,
                    Name = "Thread_" + _logger.Name,
                    Priority = SDKCommon.DefaultPluginThreadPriority
                };
                _taskPoolManager.Start();
            }
            else
            {
                lock (_lockObj)
                {
                    ReplaceFromAddedTasksToDayTaskPool(DateTime.Now);
                }
            }
            return;
        }

        /// <summary>
        /// Holds _lockObj for a whole scan, including task runs, then sleeps so other callers can
        /// take the lock. After one task starts, the scan stops, so the next pass uses a fresh
        /// snapshot of run times. An exception ends the thread after it is logged.
        /// </summary>
        private void StartTaskFromPool()
        {
            try
            {
                while (!_terminated)
                {
                    lock (_lockObj)
                    {
                        if (!_dayTaskPool.Any())//EmptyPool
                        {
                            break;
                        }
                        foreach (var firstTask in _dayTaskPool.ToArray())//ordered by start time
                        {
                            if (_terminated)
                            {
                                break;
                            }
                            var now = DateTime.Now;
                            var start = firstTask.LocalStartDateTime;
                            // A task is due when its start date is before today or its start time
                            // of day has been reached. For example, a task set for today at 14:00
                            // is skipped at 13:00.
                            if (start.TimeOfDay > now.TimeOfDay &&
                                start.Date >= now.Date)
                            {
                                continue;
                            }
                            Dictionary<ScheduledTask, DateTime> timesForChannels;
                            // Copies this channel's times under the shared lock, because SaveTime
                            // may write to the dictionary at the same time.
                            lock (LastTimePoolUpdatedLock)
                            {
                                timesForChannels = _lastTimePoolUpdated != null && _lastTimePoolUpdated.ContainsKey(_channelId)
                                                       ? new Dictionary<ScheduledTask, DateTime>(_lastTimePoolUpdated[_channelId].TaskLastDateTimes)
                                                       : new Dictionary<ScheduledTask, DateTime>();
                            }

                            if (TryStartFirstTaskFromList(now, firstTask, timesForChannels))
                                break;
                        }
                    }
                    Thread.Sleep(100); //отлуп от локов I.e. дать поработать остальным потокам
                }
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, "Error executing tasks on schedule");
            }
        }

        /// <summary>
        /// The worker stops at its next check of the flag. Later StartTasksFromPoolIfNeed calls
        /// start no new thread.
        /// </summary>
        public void Terminate()
        {
            _terminated = true;
        }

        /// <summary>
        /// Finds the task in _taskList by Equals and stores the current UTC time as its last start.
        /// It then writes the dictionary for all channels to the file. Failures are logged and
        /// leave the run unrecorded.
        /// </summary>
        private void SaveTime(ScheduledTask taskId)
        {
            ThreadPool.QueueUserWorkItem(st =>
                {
                    try
                    {
                        lock (LastTimePoolUpdatedLock)
                        {
                            foreach (var task in _taskList)
                            {
                                if (Equals(taskId, task))
                                {
                                    _logger?.LogInfo($"Upgrade Recent Tasks: Name = {task.TaskName}, local time = {DateTime.UtcNow.ToLocalTime()}");
                                    // Stored keys can be other instances, such as ones read from
                                    // the file, so the lookup matches by Id.
                                    var key = GetTaskFromPullOrNull(_lastTimePoolUpdated[_channelId].TaskLastDateTimes, task);
                                    if (key != null)
                                    {
                                        _lastTimePoolUpdated[_channelId].TaskLastDateTimes[key] = DateTime.UtcNow;
                                    }
                                    else
                                    {
                                        _lastTimePoolUpdated[_channelId].TaskLastDateTimes.Add(task, DateTime.UtcNow);
                                    }
                                }
                            }
                            FileHelper.WriteFile(MacroscopPaths.SchedulePoolConfFilePath, SerializationHelper.TrySerialize(_lastTimePoolUpdated));
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHost.LogException(ex, "Error saving the time of the last update pool of tasks");
                    }
                }
            );
        }

        /// <summary>
        /// The file is read once per process, because the static dictionary is checked for null
        /// first. A missing or unreadable file yields an empty dictionary.
        /// </summary>
        private void LoadTime(string log)
        {
            lock (LastTimePoolUpdatedLock)
            {
                if (_lastTimePoolUpdated == null)
                {
                    try
                    {
                        if (FileHelper.FileExist(MacroscopPaths.SchedulePoolConfFilePath))
                        {
                            _lastTimePoolUpdated =
                                SerializationHelper.TryDeserialize(
                                        FileHelper.ReadFile(MacroscopPaths.SchedulePoolConfFilePath)) as
                                    Dictionary<Guid, SchedulePoolLastTime>;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHost.LogException(ex, string.Empty);
                    }
                    if (_lastTimePoolUpdated == null)
                    {
                        _lastTimePoolUpdated = new Dictionary<Guid, SchedulePoolLastTime>();
                    }
                }
                // LogLoadPull also adds this channel's entry when it is missing; SaveTime's
                // lookups by channel id depend on that entry.
                LogLoadPull(log);
            }
        }

        /// <summary>
        /// Builds a single log entry: the prefix plus one line per task, with the next planned
        /// start worked out from the local time now.
        /// </summary>
        private void LogAllTasks(string log)
        {
            foreach (var task in _taskList)
            {
                string descr = "\n";
                descr += $"Name: {task.TaskName}, id: {task.Id}, start: {task.LocalStartDateTime}, runEvenAfterTime: {task.RunEvenAfterTime}, descr: {task.DescrForLog}";
                DateTime? nextPlannedStart;
                DateTime? dummy;
                task.GetPlannedRunDateTime(DateTime.Now, out nextPlannedStart, out dummy);
                if (nextPlannedStart.HasValue)
                {
                    descr += $", nextPlannedStart - {nextPlannedStart.Value}";
                }
                log += descr;
            }
            _logger?.LogInfo(log);
        }

        /// <summary>
        /// Appends each task's last start in local time, or a not-run note. If the channel has no
        /// entry yet, it creates an empty one and writes a single line instead.
        /// </summary>
        private void LogLoadPull(string log)
        {
            foreach (var task in _taskList)
            {
                string descr = "\n";
                if (_lastTimePoolUpdated.ContainsKey(_channelId))
                {
                    var timesForChannels = _lastTimePoolUpdated[_channelId].TaskLastDateTimes;
                    var key = GetTaskFromPullOrNull(timesForChannels, task);
                    if (key != null)
                    {
                        descr += $"{task.TaskName} (id: {task.Id}) - {timesForChannels[key].ToLocalTime()}; ";
                    }
                    else
                    {
                        descr += $"{task.TaskName} (id: {task.Id}) - not runned; ";
                    }
                }
                else
                {
                    _lastTimePoolUpdated.Add(_channelId, new SchedulePoolLastTime());
                    descr += $"non tasks was runned at this channel. ";
                    log += descr;
                    break;
                }
                log += descr;
            }
            _logger?.LogInfo(log);
        }

        /// <summary>
        /// A linear scan matching on Id. An empty Id never matches, so tasks without an id are
        /// never found in the record.
        /// </summary>
        private static ScheduledTask GetTaskFromPullOrNull(Dictionary<ScheduledTask, DateTime> taskLastDateTimes, 
            ScheduledTask foundTask)
        {
            foreach (var key in taskLastDateTimes)
            {
                if (key.Key.Id == foundTask.Id && key.Key.Id != Guid.Empty)
                {
                    return key.Key; 
                }
            }
            return null;
        }

        /// <summary>
        /// Adds every task with a non-empty Id that IsNeedToRunToday accepts, given its last start,
        /// and then sorts the pool by start.
        /// </summary>
        private void PreparePool(DateTime timeNow)
        {
            if (_taskList == null)
            {
                return;
            }
            foreach (var task in _taskList)
            {
                if (_lastTimePoolUpdated == null)
                {
                    _lastTimePoolUpdated = new Dictionary<Guid, SchedulePoolLastTime>();
                }
                var timesForChannels = _lastTimePoolUpdated.ContainsKey(_channelId)
                                  ? _lastTimePoolUpdated[_channelId].TaskLastDateTimes
                                  : new Dictionary<ScheduledTask, DateTime>();

                var lastTimeStarted = GetLastTimeStarted(timesForChannels, task);

                if (task.IsNeedToRunToday(timeNow, lastTimeStarted) && task.Id != Guid.Empty)
                {
                    _dayTaskPool.Add(task);
                    _logger?.LogInfo($"It is planned to perform the task '{task.TaskName}' (id: {task.Id}), Local start time: {task.LocalStartDateTime.TimeOfDay}");
                }
            }
            _dayTaskPool.Sort();
        }

        /// <summary>
        /// DateTime.MinValue counts as never run. Stored UTC times are converted to local time.
        /// </summary>
        private DateTime? GetLastTimeStarted(Dictionary<ScheduledTask, DateTime> timesForChannels, ScheduledTask task)
        {
            var key = GetTaskFromPullOrNull(timesForChannels, task);
            if (key == null || timesForChannels[key] == DateTime.MinValue)
            {
                return null;
            }
            else
            {
                return timesForChannels[key].ToLocalTime();
            }
        }

        /// <summary>
        /// The caller holds _lockObj. Moved tasks are removed from _addedTasks only after the loop,
        /// because a list cannot change while it is being enumerated. Tasks not due today stay
        /// queued.
        /// </summary>
        private void ReplaceFromAddedTasksToDayTaskPool(DateTime nowDt)
        {
            var addedTasks = new List<ScheduledTask>();
            Dictionary<ScheduledTask, DateTime> timesForChannels;
            lock (LastTimePoolUpdatedLock)
            {
                timesForChannels = _lastTimePoolUpdated != null && _lastTimePoolUpdated.ContainsKey(_channelId)
                                  ? new Dictionary<ScheduledTask, DateTime>(_lastTimePoolUpdated[_channelId].TaskLastDateTimes)
                                  : new Dictionary<ScheduledTask, DateTime>();
            }
            foreach (var task in _addedTasks)
            {
                var lastTimeStarted = GetLastTimeStarted(timesForChannels, task);

                if (task.IsNeedToRunToday(nowDt, lastTimeStarted))
                {
                    _dayTaskPool.Add(task);
                    _dayTaskPool.Sort();
                    addedTasks.Add(task);
                }
            }
            foreach (var task in addedTasks)
            {
                _addedTasks.Remove(task);
            }
        }
    }
}
