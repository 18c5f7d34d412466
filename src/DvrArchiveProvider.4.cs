/*
 * Plays back and searches a camera device's own archive by running a worker thread for each
 * request. The worker drains a frame queue and an event queue attached to the device channel.
 * FindVideoFrame and Play cancel the current request and call StartPlayback, which records the
 * previous thread in a new PlaybackRequest. The new thread first interrupts and joins that thread,
 * then attaches the queues, sets play parameters and starts reception. It routes frames to
 * OnPlayFrame or OnFoundFrame by the current action and ends on cancellation, a request id change,
 * an end-of-data event or two minutes without frames. Fragment searches run asynchronously and are
 * converted to VideoFragment lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.FrameRenderers;
using Gardalor.IpDevices;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;
using Gardalor.SelfDiagnostics;
using Gardalor.Util;

public partial class DvrArchiveProvider : ArchiveProviderBase
{
	/// <summary>
	/// The worker reads this for every delivered message to choose between play and find delivery.
	/// </summary>
	private ArchiveFrameReceiverAction CurrentAction
	{
		get
		{
			lock (_lockObject)
			{
				return _action;
			}
		}
	}

	/// <summary>
	/// The worker snapshots this at start and compares it before each delivery; a different value
	/// makes the worker return without delivering.
	/// </summary>
	private Guid CurrentRequestId
	{
		get
		{
			lock (_lockObject)
			{
				return _requestId;
			}
		}
	}

    private partial class PlaybackRequest
    {

    }

	/// <summary>
	/// Cancels playback and any fragment search, then stops the channel's event processing; the
	/// worker thread is only flagged here, not joined.
	/// </summary>
	public override void Dispose()
	{
		StopAll();
		if (_dvrCameraChannel != null)
		{
			_dvrCameraChannel.StopEventsProcessing();
		}
		base.Dispose();
	}

	private void StopAll()
	{
		CancelPlayback();
		CancelFragmentsSearch();
	}

	/// <summary>
	/// Copies _currentRequest into a local so the null check and the flag write act on the same
	/// object even if StartPlayback replaces the field meanwhile. The worker polls Cancelled in
	/// both of its loops.
	/// </summary>
	private void CancelPlayback()
	{
		DvrArchiveProvider.PlaybackRequest request = _currentRequest;
		if (request != null)
		{
			request.Cancelled = true;
		}
	}

	/// <summary>
	/// Any exception from Cancel is logged and swallowed, so StopAll still returns normally after
	/// calling it.
	/// </summary>
	private void CancelFragmentsSearch()
	{
		try
		{
			if (_fragmentsSearch != null)
			{
				_fragmentsSearch.Cancel();
				_fragmentsSearch = null;
			}
		}
		catch (Exception ex)
		{
			ErrorLogger.LogError(ex, "yuuytjgdufddftsdsdsdm");
		}
	}

	/// <summary>
	/// Starts a search request with no direction and normal speed, so frames go to OnFoundFrame.
	/// Without a channel the previous request is still cancelled but no new one starts.
	/// </summary>
	public override void FindVideoFrame(DateTime time)
	{
		CancelPlayback();
		if (_dvrCameraChannel != null)
		{
			_action = ArchiveFrameReceiverAction.Find;
			StartPlayback(default(bool?), PlaybackSpeed.Normal, time);
		}
	}

	/// <summary>
	/// Resumes from packFromTime or, if it is absent, from the timestamp of the last picture frame
	/// delivered. With neither, the previous request stays cancelled and nothing starts.
	/// </summary>
	public override void Play(bool isForward, double speed, bool startVideoOnly, bool findClosestVideoFrame, int neededFramesCount, DateTime? packFromTime = null, bool forceFindVideo = false, bool startFromMin = false, bool startFromMax = false, SearchTypes smode = SearchTypes.Nearest)
	{
		CancelPlayback();
		if (_dvrCameraChannel != null)
		{
			_action = (isForward ? ArchiveFrameReceiverAction.PlayForward : ArchiveFrameReceiverAction.PlayBackward);
			if (!packFromTime.HasValue)
			{
				// The using block disposes the returned message once its timestamp has been read.
				using (FrameMessage o = LastFrameWithReqIdEx.GetObjectCopy())
				{
					if (o != null && o.frame != null)
					{packFromTime = o.frame.FrameWrapper.TimeStamp;
					}
				}
			}
			if (!packFromTime.HasValue)
			{
				return;
			}
			StartPlayback(isForward, speed, packFromTime.Value);
		}
	}

	/// <summary>
	/// The new request keeps the current worker so the new thread can stop it and join it, up to
	/// ThreadJoinTimeout, before attaching queues. QueueId is fresh for each request and keys the
	/// queue attachment on the channel. Example: two quick Play calls give thread B holding A and
	/// thread C holding B, so each waits on its predecessor.
	/// </summary>
	private void StartPlayback(bool? isForward, double speed, DateTime startTime)
	{
		_currentRequest = new DvrArchiveProvider.PlaybackRequest
		{
			PreviousThread = _workThread,
			Speed = speed,
			IsForward = isForward,
			StartTime = startTime,
			QueueId = Guid.NewGuid()
		};
		_workThread = ThreadUtils.CreateThread(WorkFunc, "ArchiveProviderDvr WorkFunc", ThreadPriority.BelowNormal);
		_workThread.Start(_currentRequest);
	}

	/// <summary>
	/// This provider delivers frames from its worker thread; the pull-style members below report
	/// false and do nothing.
	/// </summary>
	public override bool CanRequestNextFrames()
	{
		return false;
	}

	public override void RequestNextFrames(bool isForward, double speed, bool startVideoOnly, bool findClosestVideoFrame, int requestVideoCnt, int requestAudioCnt, SearchTypes smode = SearchTypes.Nearest, DateTime? packFromTime = null, bool forceFindVideo = false, bool startFromMin = false, bool startFromMax = false)
	{
	}

	public override bool CanGetNextFrames()
	{
		return false;
	}

	public override FrameMessage GetNextFrames(bool isForward, double speed, bool startVideoOnly, bool findClosestVideoFrame, int requestVideoCnt, int requestAudioCnt, Guid reqId, SearchTypes smode = SearchTypes.Nearest, DateTime? packFromTime = null, bool forceFindVideo = false, bool startFromMin = false, bool startFromMax = false)
	{
		return null;
	}

	public override bool IsDvrArchive()
	{
		return true;
	}

	/// <summary>
	/// The handle is kept so CancelFragmentsSearch can cancel it; results arrive through
	/// OnFragmentsReceived.
	/// </summary>
	public override void FindFragments(DateTime start, DateTime end)
	{
		lock (_lockObject)
		{
			if (_dvrCameraChannel != null)
			{
				_fragmentsSearch = _dvrCameraChannel.CameraService.GetDeviceArchiveController().GetFragmentsAsync(start, end, OnFragmentsReceived);
			}
		}
	}

	/// <summary>
	/// A null list yields an empty result, so RaiseFragmentsFound is called on every callback. Each
	/// device fragment becomes a normal VideoFragment with an empty id, with start and end links on
	/// this provider's channel.
	/// </summary>
	private void OnFragmentsReceived(DateTime from, DateTime to, List<Gardalor.IpDevices.Storage.Archive.ArchiveFragment> fragments)
	{
		List<VideoFragment> list = new List<VideoFragment>();
		if (fragments != null)
		{
			foreach (Gardalor.IpDevices.Storage.Archive.ArchiveFragment archiveFragment in fragments)
			{
				list.Add(new VideoFragment(Guid.Empty, new FrameLink(_channelId, archiveFragment.StartTime, null), new FrameLink(_channelId, archiveFragment.EndTime, null), FragmentTypes.Normal));
			}
		}
		RaiseFragmentsFound(from, to, list);
	}

	/// <summary>
	/// Sets the Stop action before cancelling, so a message still in flight is routed to
	/// OnFoundFrame. Exceptions are logged and not rethrown.
	/// </summary>
	public override void Stop()
	{
		try
		{
			if (_dvrCameraChannel != null)
			{
				_action = ArchiveFrameReceiverAction.Stop;
				CancelPlayback();
			}
		}
		catch (Exception ex)
		{
			ErrorLogger.LogError(ex, "gdufddftsdsdsdm");
		}
	}

	/// <summary>
	/// Worker body for one PlaybackRequest. The finally block detaches the queues on every exit,
	/// including each early return.
	/// </summary>
	private void WorkFunc(object state)
	{
		try
		{
			Guid startRequestId = CurrentRequestId;
			DvrArchiveProvider.PlaybackRequest saved = (DvrArchiveProvider.PlaybackRequest)state;
			// Interrupting and then joining gives the old thread time to run DetachQueues, which
			// clears the shared _frameQueue and _dvrEventQueue, before this thread clears and
			// attaches them.
			if (saved.PreviousThread != null)
			{ThreadUtils.SleepInterruptAndAbort(saved.PreviousThread);
				saved.PreviousThread.Join(ThreadJoinTimeout);
			}
			// Time of the last delivered frame, or of the worker's start, used for the idle check
			// below.
			int tickCount = Environment.TickCount;
			try
			{
				AttachQueues(saved);
				while (!saved.Cancelled)
				{
					try
					{
						// The inner loop drains every queued frame before idle time and events are
						// checked. An end-of-data event is therefore handled only after the frame
						// queue has been found empty.
						FrameRef frameRef = _frameQueue.Dequeue(10);
						while (!saved.Cancelled && frameRef != null)
						{
							FrameMessage message = new FrameMessage(CurrentRequestId, frameRef.FrameWrapper.FrameType, frameRef, new FrameLink(frameRef.SrcId, frameRef.FrameWrapper.TimeStamp, null), null);
							try
							{
								// Only picture frames are remembered, and Play uses them as the
								// resume point when no time is given.
								if (frameRef.FrameWrapper.FrameType == FrameTypes.Picture)
								{
									LastFrameWithReqIdEx.SetObject(message);
								}
								ArchiveFrameReceiverAction action = CurrentAction;
								// A changed request id marks this worker as stale; it returns, and
								// the finally blocks dispose the message and detach the queues.
								if (startRequestId != CurrentRequestId)
								{return;
								}
								// The Find and Stop actions both fall through to OnFoundFrame.
								if (action == ArchiveFrameReceiverAction.PlayForward || action == ArchiveFrameReceiverAction.PlayBackward)
								{
									OnPlayFrame(message);
								}
								else
								{
									OnFoundFrame(message);
								}
							}
							finally
							{if (message != null)
								{
									((IDisposable)message).Dispose();
								}
							}
							// The timer is reset only after a delivered frame, so the idle check
							// measures the gap since the last frame.
							tickCount = Environment.TickCount;
							frameRef = _frameQueue.Dequeue();
						}
						if (saved.Cancelled)
						{
							return;
						}
						// After 120000 ms without a frame, sends a frameless picture message with
						// a null flag through the same routing, then ends the worker. Example:
						// with the worker started at tick 5000 and no frames, the timeout fires
						// once TickCount passes 125000.
						if (TickCountUtils.IsElapsed(tickCount, 120000d))
						{
							ArchiveFrameReceiverAction timeoutAction = CurrentAction;
							FrameMessage timeoutMessage = new FrameMessage(CurrentRequestId, FrameTypes.Picture, null, null, default(bool?));
							if (startRequestId != CurrentRequestId)
							{
								return;
							}
							if (timeoutAction == ArchiveFrameReceiverAction.PlayForward || timeoutAction == ArchiveFrameReceiverAction.PlayBackward)
							{
								OnPlayFrame(timeoutMessage);
							}
							else
							{
								OnFoundFrame(timeoutMessage);
							}
							return;
						}
						// Events are read only after the frames are drained, and events other than
						// end-of-data are discarded.
						CoreEvent coreEvent = _dvrEventQueue.Dequeue();
						while (coreEvent != null)
						{
							// End-of-data is reported as a frameless picture message with the flag
							// true, and the worker then ends.
							if (coreEvent.RawEvent is DevicelArchiveEndOfDataEvent)
							{
								FrameMessage endMessage = new FrameMessage(CurrentRequestId, FrameTypes.Picture, null, null, true);
								ArchiveFrameReceiverAction endAction = CurrentAction;
								if (startRequestId != CurrentRequestId)
								{
									return;
								}
								if (endAction == ArchiveFrameReceiverAction.PlayForward || endAction == ArchiveFrameReceiverAction.PlayBackward)
								{
									OnPlayFrame(endMessage);
								}
								else
								{
									OnFoundFrame(endMessage);
								}
								return;
							}
							coreEvent = _dvrEventQueue.Dequeue();
						}
					}
					catch (Exception ex)
					{
						// An error in one pass is logged and the loop continues unless the request
						// is cancelled.
						ErrorLogger.LogError(ex, "dfinwemf kdsvd");
					}
				}
			}
			finally
			{
				DetachQueues(saved);
			}
		}
		catch (Exception ex)
		{
			ErrorLogger.LogError(ex, "fjkfdkdfl,ldf");
		}
	}

	/// <summary>
	/// Reverses AttachQueues by the request's QueueId, stops reception and clears both queues so
	/// the next worker starts empty.
	/// </summary>
	private void DetachQueues(DvrArchiveProvider.PlaybackRequest saved)
	{
		Guid id = saved.QueueId;
		_dvrCameraChannel.DetachEventQueue(id);
		_dvrCameraChannel.DetachFrameQueue(ChannelStreamTypes.DvrHandler, id);
		_dvrCameraChannel.StopReceivingFrames(ChannelStreamTypes.DvrHandler);
		ClearQueues();
	}

	private void ClearQueues()
	{
		_frameQueue.Clear();
		_dvrEventQueue.Clear();
	}

	/// <summary>
	/// Clears leftovers first. Play parameters from the request are set before reception starts.
	/// </summary>
	private void AttachQueues(DvrArchiveProvider.PlaybackRequest saved)
	{
		ClearQueues();
		Guid id = saved.QueueId;
		_dvrCameraChannel.AttachFrameQueue(ChannelStreamTypes.DvrHandler, id, _frameQueue);
		_dvrCameraChannel.AttachEventQueue(id, _dvrEventQueue);
		_dvrCameraChannel.CameraService.GetDeviceArchiveController().SetPlayParameters(saved.StartTime, _dvrSearchMode, saved.IsForward, saved.Speed);
		_dvrCameraChannel.StartReceivingFrames(ChannelStreamTypes.DvrHandler);
	}
}
