/*
 * Decides when archive writing switches between the main and the alternative stream, using a small
 * state machine guarded by one lock. SetQueueLimit requests the main stream and schedules a
 * once-only task running ChangeArchiveStreamToAlternativeAction about durationMs ahead; repeated
 * calls only push that start later. AskForChangeArchiveToAlternative requests the alternative
 * stream. GetQueueState reports each pending request once and then records that stream as being
 * read.
 */
using System;
using Gardalor.Action_;
using Gardalor.Analysis;
using Gardalor.Schedule;

/// <summary>
/// For changing archive from main to alternative stream
/// </summary>
public class ChangeStreamController : IArchiveQueueController
{
	private readonly object _locker = new object();
	private readonly ISchedulePool _schedulePool;

	/// <summary>
	/// Starts as if the alternative stream is already being read, so GetQueueState reports nothing
	/// until SetQueueLimit is called.
	/// </summary>
	private InternalChangeStreamState _sstate = InternalChangeStreamState.ReadingAlternativeStream;
	private ScheduledTask _changeStreamBackTask;

	public ChangeStreamController(ISchedulePool schedulePool)
	{
		_schedulePool = schedulePool;
	}

	public ChangeArchiveQueueState GetQueueState()
	{
		lock (_locker)
		{
			switch (_sstate)
			{
				case InternalChangeStreamState.ReadingMainStream:
				case InternalChangeStreamState.ReadingAlternativeStream:
					return ChangeArchiveQueueState.NoNeedToChange;

				// Example: after SetQueueLimit, the first call returns NeedChangeToMain and later
				// calls return NoNeedToChange.
				case InternalChangeStreamState.NeedChangeToMain:
					_sstate = InternalChangeStreamState.ReadingMainStream;
					return ChangeArchiveQueueState.NeedChangeToMain;

				case InternalChangeStreamState.NeedChangeTolternative:
					_sstate = InternalChangeStreamState.ReadingAlternativeStream;
					return ChangeArchiveQueueState.NeedChangeToAlternative;

				default:
					throw new InvalidOperationException("Invalid stream state");
			}
		}
	}

	private enum InternalChangeStreamState
	{
		ReadingAlternativeStream = 0,
		ReadingMainStream,
		NeedChangeToMain,
		NeedChangeTolternative,
	}

	public void AskForChangeArchiveToAlternative()
	{
		lock (_locker)
		{
			if (_sstate == InternalChangeStreamState.ReadingAlternativeStream)
				return;

			// A pending switch to main is not overridden, and a request arriving before
			// GetQueueState consumes it is dropped.
			if (_sstate == InternalChangeStreamState.NeedChangeToMain)
				return;

			_sstate = InternalChangeStreamState.NeedChangeTolternative;
			// Forgetting the task makes the next SetQueueLimit create and add a new one instead of
			// extending this one.
			_changeStreamBackTask = null;
		}
	}

	public void SetQueueLimit(int durationMs)
	{
		lock (_locker)
		{
			// Requests main even when a switch to alternative is pending, replacing that request.
			if (_sstate != InternalChangeStreamState.ReadingMainStream)
				_sstate = InternalChangeStreamState.NeedChangeToMain;

			if (_changeStreamBackTask == null)
			{
				_changeStreamBackTask = CreateChangeStreamBackTask(durationMs);
				_schedulePool.AddTask(_changeStreamBackTask);
			}
			else
			{
				var newDt = DateTime.Now.AddMilliseconds(durationMs);
				// The start time only ever moves later, so the longest remaining limit wins.
				if (newDt > _changeStreamBackTask.LocalStartDateTime)
					_changeStreamBackTask.LocalStartDateTime = newDt;
				_schedulePool.AddTaskIfNeeded(_changeStreamBackTask);
			}
		}
	}

	private static ScheduledOnceOnlyTask CreateChangeStreamBackTask(int intervalMs)
	{
		var task = new ScheduledOnceOnlyTask(DateTime.UtcNow.AddMilliseconds(intervalMs))
		{
			RunEvenAfterTime = true,
			TaskName = "Change stream (archive writing)",
		};

		var action = new ChangeArchiveStreamToAlternativeAction();
		task.Actions.Add(action);
		return task;
	}
}
