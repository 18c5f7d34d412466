/*
 * Plays a DVR device's own archive through its camera channel, pushing frames to listeners instead
 * of answering pull requests. Play and FindVideoFrame cancel the current request, set _action and
 * call StartPlayback, which starts one worker thread per request. Each worker stops the previous
 * worker, attaches its own queues, and forwards frames until the request is cancelled, goes idle
 * or reaches the end of data. Callers and workers share _action, _requestId and the last delivered
 * picture.
 */
using System;
using System.Threading;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Avi;
using Gardalor.BackEnd;
using Gardalor.BasicObjects;
using Gardalor.Config;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Storage.Archive;
using Gardalor.IpDevices.Visual;
using Gardalor.Media;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;
using Gardalor.StorageService.Media;
using Gardalor.Util;
using System.Collections.Generic;


public partial class DvrArchiveProvider : ArchiveProviderBase
{
	/// <summary>
	/// Reads _action under _syncRoot, so the worker sees the latest action set by Play,
	/// FindVideoFrame or Stop.
	/// </summary>
	private ArchiveFrameReceiverAction CurrentAction
	{
		get
		{
			lock (_syncRoot)
			{
				return _action;
			}
		}
	}

	private Guid CurrentRequestId
	{
		get
		{
			lock (_syncRoot)
			{
				return _requestId;
			}
		}
	}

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
		CancelCurrentRequest();
		CancelFragmentsRequest();
	}
	private partial class PlaybackRequest
	{
		public PlaybackRequest()
		{
		}
	}
	private void CancelCurrentRequest()
	{
		// The field is copied to a local first, so a concurrent StartPlayback cannot make the null
		// check and the flag set see different requests. Setting the flag does not wait: the
		// worker notices it on its next check and detaches its own queues.
		PlaybackRequest localParams = _currentRequest;
		if (localParams != null)
		{
			localParams.IsCancelled = true;
		}
	}
	private void CancelFragmentsRequest()
	{
		try
		{
			if (_fragmentsRequest != null)
			{
				_fragmentsRequest.Cancel();
				_fragmentsRequest = null;
			}
		}
		catch (Exception ex)
		{
			ErrorLog.Write(ex, "yuuytjgdufddftsdsdsdm");
		}
	}

	/// <summary>
	/// A find passes a null direction and the default speed, and its frames go to OnFoundFrame
	/// because Find is not a play action.
	/// </summary>
	public override void FindVideoFrame(DateTime time)
	{
		CancelCurrentRequest();
		if (_dvrCameraChannel != null)
		{
			_action = ArchiveFrameReceiverAction.Find;
			StartPlayback(default(bool?), PlaybackSpeeds.Default, time);
		}
	}

	public override void Play(bool forward, double speed, bool onlyKeyFrames, bool withSound, int frameCount, DateTime? time = default(DateTime?), bool exactTime = false, bool ignoreGaps = false, bool fromLastFrame = false, SearchTypes searchType = SearchTypes.Nearest)
	{
		CancelCurrentRequest();
		if (_dvrCameraChannel != null)
		{
			_action = ((!forward) ? ArchiveFrameReceiverAction.PlayBackward : ArchiveFrameReceiverAction.PlayForward);
			// Without a start time, playback resumes at the timestamp of the last picture frame
			// delivered. For example, if the last picture was stamped T, playback restarts at T.
			if (!time.HasValue)
			{
				using (ArchiveFrameData lastFrame = LastFrameWithReqIdEx.GetObjectCopy())
				{
					if (lastFrame != null && lastFrame.frame != null)
					{
						time = lastFrame.frame.FrameWrapper.TimeStamp;
					}
				}
			}
			// With no time and no earlier picture, nothing starts, although the previous request
			// is already cancelled and the action already changed.
			if (!time.HasValue)
			{
				return;
			}
			StartPlayback(forward, speed, time.Value);
		}
	}

	private void StartPlayback(bool? forward, double speed, DateTime startTime)
	{
		// The request records the previous worker, so the new worker can stop and join it before
		// touching the shared queues. A fresh QueueId identifies this request's attach and detach
		// calls.
		_currentRequest = new PlaybackRequest
		{
			PreviousThread = _workThread,
			Speed = speed,
			Forward = forward,
			StartTime = startTime,
			QueueId = Guid.NewGuid()
		};
		_workThread = ThreadUtils.CreateThread(WorkFunc, "ArchiveProviderDvr WorkFunc", ThreadPriority.BelowNormal);
		_workThread.Start(_currentRequest);
	}

	public override bool SupportsPause()
	{
		return false;
	}

	/// <summary>
	/// The worker pushes frames, so the pull methods here do nothing or return null.
	/// </summary>
	public override void RequestNextFrames(bool forward, double speed, bool onlyKeyFrames, bool withSound, int frameCount, int maxFrames, SearchTypes searchType = SearchTypes.Nearest, DateTime? time = default(DateTime?), bool exactTime = false, bool ignoreGaps = false, bool fromLastFrame = false)
	{
	}

	public override bool SupportsSeek()
	{
		return false;
	}

	public override ArchiveFrameData GetNextFrames(bool forward, double speed, bool onlyKeyFrames, bool withSound, int frameCount, int maxFrames, Guid requestId, SearchTypes searchType = SearchTypes.Nearest, DateTime? time = default(DateTime?), bool exactTime = false, bool ignoreGaps = false, bool fromLastFrame = false)
	{
		return null;
	}

	public override bool SupportsNativeFragments()
	{
		return true;
	}

	public override void FindFragments(DateTime startTime, DateTime endTime)
	{
		lock (_syncRoot)
		{
			if (_dvrCameraChannel != null)
			{
				// The pending asynchronous request is kept so that CancelFragmentsRequest can
				// cancel it.
				_fragmentsRequest = _dvrCameraChannel.CameraService.GetDeviceArchiveController().GetFragmentsAsync(startTime, endTime, OnDeviceFragmentsReceived);
			}
		}
	}

	private void OnDeviceFragmentsReceived(DateTime startTime, DateTime endTime, List<ArchiveFragment> fragments)
	{
		List<VideoFragment> list = new List<VideoFragment>();
		// A null list is reported as an empty one, so OnFragmentsFound is still called.
		if (fragments != null)
		{
			foreach (ArchiveFragment item in fragments)
			{
				list.Add(new VideoFragment(Guid.Empty, new FrameLink(_sourceId, item.StartTime, null), new FrameLink(_sourceId, item.EndTime, null), FragmentTypes.Normal));
			}
		}
		OnFragmentsFound(startTime, endTime, list);
	}

	public override void Stop()
	{
		try
		{
			if (_dvrCameraChannel != null)
			{
				_action = ArchiveFrameReceiverAction.Stop;
				CancelCurrentRequest();
			}
		}
		catch (Exception ex)
		{
			ErrorLog.Write(ex, "gdufddftsdsdsdm");
		}
	}

	private void WorkFunc(object state)
	{
		try
		{
			// Captured before waiting for the previous worker. The worker ends without delivering
			// if _requestId no longer matches this value.
			Guid requestId = CurrentRequestId;
			PlaybackRequest request = (PlaybackRequest)state;
			if (request.PreviousThread != null)
			{
				// Interrupting and joining the previous worker keeps two workers from sharing the
				// queues, but the join gives up after _threadJoinTimeout.
				ThreadUtils.SleepInterruptAndAbort(request.PreviousThread);
				request.PreviousThread.Join(_threadJoinTimeout);
			}
			int tickCount = Environment.TickCount;
			try
			{
				AttachQueues(request);
				while (!request.IsCancelled)
				{
					try
					{
						// The inner loop drains every queued frame before the idle check and the
						// events run.
						FrameRef frame = _dvrFrameQueue.Dequeue(10);
						while (!request.IsCancelled && frame != null)
						{
							using (ArchiveFrameData frameData = new ArchiveFrameData(CurrentRequestId, frame.FrameWrapper.FrameType, frame, new FrameLink(frame.SrcId, frame.FrameWrapper.TimeStamp, null)))
							{
								// Only picture frames are remembered, which gives Play a resume
								// time when it is called without one.
								if (frame.FrameWrapper.FrameType == FrameTypes.Picture)
								{
									LastFrameWithReqIdEx.SetObject(frameData);
								}
								ArchiveFrameReceiverAction action = CurrentAction;
								if (requestId != CurrentRequestId)
								{
									return;
								}
								if (action == ArchiveFrameReceiverAction.PlayForward || action == ArchiveFrameReceiverAction.PlayBackward)
								{
									OnPlayFrame(frameData);
								}
								else
								{
									OnFoundFrame(frameData);
								}
							}
							tickCount = Environment.TickCount;
							frame = _dvrFrameQueue.Dequeue();
						}
						if (request.IsCancelled)
						{
							break;
						}
						// If RateLimiter finds 120000 elapsed since the last frame, an empty
						// picture frame is delivered and the worker ends.
						if (RateLimiter.IsElapsed(tickCount, 120000.0))
						{
							ArchiveFrameReceiverAction action2 = CurrentAction;
							ArchiveFrameData emptyFrame = new ArchiveFrameData(CurrentRequestId, FrameTypes.Picture, null, null);
							if (requestId != CurrentRequestId)
							{
								return;
							}
							if (action2 == ArchiveFrameReceiverAction.PlayForward || action2 == ArchiveFrameReceiverAction.PlayBackward)
							{
								OnPlayFrame(emptyFrame);
							}
							else
							{
								OnFoundFrame(emptyFrame);
							}
							return;
						}
						CoreEvent coreEvent;
						// Events are read only once the frame queue is empty. Other events are
						// discarded, and end of data delivers a frame carrying the extra true flag
						// before the worker ends.
						while ((coreEvent = _dvrEventQueue.Dequeue()) != null)
						{
							if (coreEvent.RawEvent is DevicelArchiveEndOfDataEvent)
							{
								ArchiveFrameData endOfData = new ArchiveFrameData(CurrentRequestId, FrameTypes.Picture, null, null, true);
								ArchiveFrameReceiverAction action = CurrentAction;
								if (requestId != CurrentRequestId)
								{
									return;
								}
								if (action == ArchiveFrameReceiverAction.PlayForward || action == ArchiveFrameReceiverAction.PlayBackward)
								{
									OnPlayFrame(endOfData);
								}
								else
								{
									OnFoundFrame(endOfData);
								}
								return;
							}
						}
					}
					catch (Exception ex)
					{
						ErrorLog.Write(ex, "dfinwemf kdsvd");
					}
				}
			}
			finally
			{
				// Runs on every exit, early returns included, so the queues are released and
				// archive reception stops.
				DetachQueues(request);
			}
		}
		catch (Exception ex)
		{
			ErrorLog.Write(ex, "fjkfdkdfl,ldf");
		}
	}

	private void DetachQueues(PlaybackRequest request)
	{
		Guid queueId = request.QueueId;
		_dvrCameraChannel.DetachEventQueue(queueId);
		_dvrCameraChannel.DetachFrameQueue(ChannelStreamTypes.Archive, queueId);
		_dvrCameraChannel.StopReceivingFrames(ChannelStreamTypes.Archive);
		ClearQueues();
	}

	private void ClearQueues()
	{
		_dvrFrameQueue.Clear();
		_dvrEventQueue.Clear();
	}

	private void AttachQueues(PlaybackRequest request)
	{
		// Clearing first drops anything left over from an earlier request. The queues are attached
		// and play parameters set before reception starts.
		ClearQueues();
		Guid queueId = request.QueueId;
		_dvrCameraChannel.AttachFrameQueue(ChannelStreamTypes.Archive, queueId, _dvrFrameQueue);
		_dvrCameraChannel.AttachEventQueue(queueId, _dvrEventQueue);
		_dvrCameraChannel.CameraService.GetDeviceArchiveController().SetPlayParameters(request.StartTime, _dvrSearchMode, request.Forward, request.Speed);
		_dvrCameraChannel.StartReceivingFrames(ChannelStreamTypes.Archive);
	}
}
