/*
 * Tracks the ThreadWrapper threads running scenarios for one event and caps their number at
 * MaxThreadsCount. Callers add threads and then call CheckAndStopOldThreadsIfNeed. That method
 * first drops finished threads, then interrupts the earliest-added threads one at a time, each
 * given up to a second to join, until no more than twenty remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Util;

namespace Gardalor.Scenario
{
	internal class ScenarioTaskLimiter
	{
		public const int MaxThreadsCount = 20;
		public Guid EventId { get; }
		private readonly List<ThreadWrapper> _threads = new List<ThreadWrapper>();

		public ScenarioTaskLimiter(Guid eventId)
		{
			EventId = eventId;
		}

		public int GetCountOfWorkingTask()
		{
			return _threads.Count;
		}

		public void AddThread(ThreadWrapper newth)
		{
			_threads.Add(newth);
		}

		public void CheckAndStopOldThreadsIfNeed()
		{
			RemoveNotLiveThreads();
			while (_threads.Count > MaxThreadsCount)
			{
				RemoveNotLiveThreads();
				if (_threads.Count <= MaxThreadsCount) return;
					
				LogHost.LogMessage(
					$"Stop part of the running scenarios on the event - {EventId}" +
					$"because the queue is overflowing ({MaxThreadsCount}) Events");
				var firstThread = _threads.First();
				firstThread.InterruptAndStop();
				if (!firstThread.Join(1000))
				{
					LogHost.LogMessage($"Event script ={EventId} Unable to stop");
				}

				// The thread is removed even when Join timed out, so a thread that fails to stop
				// no longer counts toward the limit.
				_threads.Remove(firstThread);
			}
		}

		private void RemoveNotLiveThreads()
		{
			_threads.RemoveAll(thread => !thread.IsAlive);
		}
	}
}
