/*
 * Holds one frame queue per archive stream, main and alternative, each with its own random id, and
 * hands callers whichever queue is current. Writers reach both queues through the explicit
 * IArchiveFrameQueues members. The current choice starts from the stream format; after that, each
 * GetCurrentQueue call polls the IArchiveQueueController and swaps queues, raising
 * ArchiveQueueChanged, when a change is reported.
 */
using System;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.RealTimeFrameProviding;

internal class DependentVideoArchive : IDisposable, IArchiveFrameQueues
{
	private readonly IArchiveQueueController _changeArchivesProvider;
	public event EventHandler<QueueChangedEventArgs> ArchiveQueueChanged;
	private readonly Guid _mainVideoArchiveId = Guid.NewGuid();
	private readonly DependentFrameQueue _mainVideoArchiveQueue = new DependentFrameQueue(1024, 10000, false);
	private readonly Guid _altVideoArchiveId = Guid.NewGuid();
	private readonly DependentFrameQueue _altVideoArchiveQueue = new DependentFrameQueue(1024, 10000, false);
	private DependentFrameQueue _currentQueue;

	public DependentVideoArchive(StreamTypes currentFormat, IArchiveQueueController changeArchivesProvider)
	{
		_changeArchivesProvider = changeArchivesProvider;
		// Any format other than Main starts on the alternative queue.
		_currentQueue = currentFormat == StreamTypes.Main
			? _mainVideoArchiveQueue
			: _altVideoArchiveQueue;
	}

	Guid IArchiveFrameQueues.MainArchiveId
	{
		get { return _mainVideoArchiveId; }
	}

	IQueueWriter<FrameRef> IArchiveFrameQueues.MainArchVideoFrameQueue
	{
		get { return _mainVideoArchiveQueue; }
	}

	Guid IArchiveFrameQueues.AltArchiveId
	{
		get { return _altVideoArchiveId; }
	}

	IQueueWriter<FrameRef> IArchiveFrameQueues.AltArchVideoFrameQueue
	{
		get { return _altVideoArchiveQueue; }
	}

	/// <summary>
	/// The old queue is captured before CheckChangeArchive reassigns _currentQueue. Example:
	/// current is alternative and the controller reports NeedChangeToMain, so the event gets
	/// (alternative, main) and main is returned.
	/// </summary>
	public DependentFrameQueue GetCurrentQueue()
	{
		var queue = _currentQueue;
		if (CheckChangeArchive())
		{
			// Arguments are passed as (old, new) into OnQueueChanged(oldQueue, newQueue).
			OnQueueChanged(queue, _currentQueue);
			return _currentQueue;
		}

		return queue;
	}

	private bool CheckChangeArchive()
	{
		var state = _changeArchivesProvider.GetQueueState();
		if (state == ChangeArchiveQueueState.NoNeedToChange)
			return false;

		// Every state other than NoNeedToChange and NeedChangeToMain selects the alternative
		// queue. A reported change to the queue that is already current still returns true and
		// raises the event.
		var useMainArch = state == ChangeArchiveQueueState.NeedChangeToMain;
		_currentQueue = useMainArch ? _mainVideoArchiveQueue : _altVideoArchiveQueue;
		return true;
	}

	public void ClearQueues()
	{
		_mainVideoArchiveQueue.Clear();
		_altVideoArchiveQueue.Clear();
	}

	public void Dispose()
	{
		ClearQueues();
		_mainVideoArchiveQueue.Dispose();
		_altVideoArchiveQueue.Dispose();
	}

	/// <summary>
	/// Copying the delegate first means a handler removed on another thread cannot leave a null
	/// between the check and the call.
	/// </summary>
	protected virtual void OnQueueChanged(DependentFrameQueue oldQueue, DependentFrameQueue newQueue)
	{
		var handler = ArchiveQueueChanged;
		if (handler == null)
			return;

		var args = new QueueChangedEventArgs(oldQueue, newQueue);
		handler(this, args);
	}
}

/// <summary>
/// Fixed pair of queues given to ArchiveQueueChanged handlers.
/// </summary>
internal class QueueChangedEventArgs : EventArgs
{
	private readonly DependentFrameQueue _newQueue;
	private readonly DependentFrameQueue _oldQueue;

	public QueueChangedEventArgs(DependentFrameQueue oldQueue, DependentFrameQueue newQueue)
	{
		_newQueue = newQueue;
		_oldQueue = oldQueue;
	}

	public DependentFrameQueue NewQueue
	{
		get { return _newQueue; }
	}

	public DependentFrameQueue OldQueue
	{
		get { return _oldQueue; }
	}
}
