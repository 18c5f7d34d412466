using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;

namespace Gardalor.DynamicDataCollecting
{
	/// <summary>
	/// Polls the receiver on a timer. Elapsed runs on thread-pool threads, so ticks can overlap,
	/// and the lock in CollectDataAsync serializes them.
	/// </summary>
	public class DynamicDataAutoCollector<T> : DynamicDataCollector<T> where T : class
	{
		readonly Timer _timer;
		
		public DynamicDataAutoCollector(IDynamicDataReceiver<T> dynamicDataReceiver, double updateIntervalMs)
			: base(dynamicDataReceiver)
		{
			_timer = new Timer(updateIntervalMs);
		    _timer.Elapsed += TimerOnElapsed;
			_timer.Enabled = true;

            // Collects once right away so data does not wait a full interval; at this point the
            // derived constructor has set only the timer.
            TimerOnElapsed(this, null);
		}

	    public override void Dispose()
	    {
	        try
	        {
	            if (_timer != null)
	            {
	                // Disposing the timer stops new ticks, but a tick already running can still
	                // finish after Dispose.
	                _timer.Dispose();
	            }

	            base.Dispose();
            }
	        catch (Exception ex)
	        {
	            LogHost.LogException(ex, "SystemMonitorsInfo Collector->Dispose");
	        }
	    }

	    void TimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
		{
			try
			{
				CollectDataAsync();
			}
			catch (Exception ex)
			{
				LogHost.LogException(ex, "SystemMonitorsInfo Collector->TimerTick");
			}
		}
	}

	/// <summary>
	/// Собирает данные из источника, получая их в отдельном Task'е. При изменении данных источника генерирует событие об изменении информации.
	/// </summary>
	public class DynamicDataCollector<T> : IDynamicDataCollector<T> where T : class
	{
		public event Action<Guid> DataUpdated;
		
		/// <summary>
		/// Holds at most one in-flight receive task per source id; ids already here are skipped on
		/// each poll.
		/// </summary>
		readonly Dictionary<Guid, Task> _waitingTasks = new Dictionary<Guid, Task>();
		readonly Dictionary<Guid, T> _updatedDataMap = new Dictionary<Guid, T>();

		readonly IDynamicDataReceiver<T> _dynamicDataReceiver;
		readonly object _objLocker = new object();

		public DynamicDataCollector(IDynamicDataReceiver<T> dynamicDataReceiver)
		{
			_dynamicDataReceiver = dynamicDataReceiver;
		}

		public virtual void Dispose()
		{
			// Drops all subscribers, so tasks that are still running complete without raising
			// events.
			DataUpdated = null;
		}

		public Dictionary<Guid, T> CollectedDataMap()
		{
		    lock (_objLocker)
		    {
                // Returns a copy taken under the lock, so callers can read it without racing the
                // continuations.
                return _updatedDataMap.ToDictionary(pair => pair.Key, pair => pair.Value);
            }
		}

		public void CollectDataAsync()
		{
			try
			{
			    // Sources is read outside the lock; the same sequence is enumerated twice inside
			    // it, so it should be stable.
			    var dataIds = _dynamicDataReceiver.Sources;

                lock (_objLocker)
                {
                    CheckOutdatedData(dataIds);
                    foreach (var dataId in dataIds)
                    {
                        if (_waitingTasks.ContainsKey(dataId))
                        {
                            continue;
                        }

                        var localDataId = dataId;
                        // LongRunning hints at a dedicated thread because ReceiveData may block.
                        // localDataId is a per-iteration copy captured by the lambda.
                        var takingDataTask = new Task<T>(() => _dynamicDataReceiver.ReceiveData(localDataId), TaskCreationOptions.LongRunning);
                        _waitingTasks.Add(dataId, takingDataTask);

                        // The continuation is attached before Start, so it always runs, including
                        // on failure.
                        takingDataTask.ContinueWith(TakeDataContinuationAction);

                        takingDataTask.Start();
                    }
                }
            }
			catch (Exception ex)
			{
				LogHost.LogException(ex, "fdufmdlfdgfldk");
			}
		}

		void TakeDataContinuationAction(Task<T> takeDataTask)
		{
            try
            {
			    var dataId = Guid.Empty;

                try
                {
                    lock (_objLocker)
                    {
                        // 2: если таск не для текущего устройства, на с чистой совестью выходим
                        var defaultPair = _waitingTasks.FirstOrDefault(pair => pair.Value == takeDataTask);
                        // The task may already have been removed as outdated or replaced; a
                        // default pair has a null Value and fails this check.
                        if (defaultPair.Value != takeDataTask)
                        {
                            return;
                        }

                        dataId = defaultPair.Key;

                        // 3: выкидываем информацию из списка тасков, получаем инфу из таска и обновляем кеш
                        _waitingTasks.Remove(dataId);

                        // берем значение из таска, если у него не отвалился endpoint
                        var newData = TryGetTaskResult(takeDataTask);
                        if (newData != null)
                        {
                            // A null or failed result removes the cached entry, so consumers see
                            // that data as gone and not stale.
                            _updatedDataMap[dataId] = newData;
                        }
                        else
                        {
                            _updatedDataMap.Remove(dataId);
                        }
                    }
                }
                finally
                {
                    // The event is raised outside the lock to avoid deadlocks with handlers that
                    // call back in; dataId stays Empty on an early return, so nothing is raised.
                    if (dataId != Guid.Empty)
                    {
                        var copy = DataUpdated;
                        if (copy != null)
                        {
                            copy(dataId);
                        }
                    }
                }
			}
			catch (Exception ex)
			{
				LogHost.LogException(ex, "fdigldfgsdfdsfdsf");
			}
		}

		static T TryGetTaskResult(Task<T> task)
		{
			T res;
			try
			{
				// Checking Exception first avoids Result throwing an AggregateException for
				// faulted tasks.
				if (task.Exception != null)
				{
					res = null;
				}
				else
				{
					res = task.Result;
				}
			}
			catch (Exception ex)
			{
				LogHost.LogException(ex, "dfjgkimfgdldgflgdfdfg");
				res = null;
			}

		    return res;
		}

        /// <summary>
        /// Must be called under _objLocker. It removes ids that are no longer in the sources,
        /// whether cached or pending, and a pending task for such an id is later ignored by its
        /// continuation.
        /// </summary>
        void CheckOutdatedData(IEnumerable<Guid> dataIds)
		{
		    var dataIdsCopy = _updatedDataMap.Keys
		        .Union(_waitingTasks.Keys)
		        .Except(dataIds)
		        .ToList();

            foreach (var id in dataIdsCopy)
            {
		        _updatedDataMap.Remove(id);
		        _waitingTasks.Remove(id);
		        // Raised on a separate task so that handlers do not run while the caller holds the
		        // lock.
		        RaiseDataLostEventAsync(id);
            }
		}

		void RaiseDataLostEventAsync(Guid outdatedUpdatedInfoId)
		{
			// порождаем таск, в котором вызываем событие DataUpdated
			var invokePropertyInfoTask = new Task(() =>
			{
				try
				{
					var copy = DataUpdated;
					if (copy != null)
					{
						copy(outdatedUpdatedInfoId);
					}
				}
				catch (Exception ex)
				{
					LogHost.LogException(ex, "ifdogmdgfnsdsdfkfs");
				}
			});

			// некого ожидать
			invokePropertyInfoTask.Start();
		}
	}

	/// <summary>
	/// A collector that does nothing, for use when no source exists; its map is always empty.
	/// </summary>
	public class EmptyDataCollector<T> : IDynamicDataCollector<T> where T : class
	{
		public event Action<Guid> DataUpdated;

	    public Dictionary<Guid, T> CollectedDataMap()
		{
			return new Dictionary<Guid, T>();
		}

		public void CollectDataAsync()
		{
		}

		public void Dispose()
		{
			DataUpdated = null;
		}
	}
}
