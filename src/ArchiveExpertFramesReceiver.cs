/*
 * Plays several archive channels against one shared play time. Channels are providers built by the
 * factory. Seeking, starting, stopping, changing speed and editing channels all stop the current
 * play thread before they change state under one lock. On start, a background thread positions
 * each channel near the play time and builds a sync object that merges channel data. It then skips
 * to the play time and paces frames with a timer. Frames that providers report go through
 * OnFrameReceived, which moves the play time to the nearest channel frame, reports channels with
 * no close frame and may start cursor preloading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

public class ArchiveExpertFramesReceiver : IDisposable
{
	/// <summary>
	/// Tolerance in milliseconds for a frame to count as near the play time; it is also handed to
	/// the playback timer.
	/// </summary>
	private readonly int _maxTimeDeviationMs;
	/// <summary>
	/// Sync mode used for forward playback below 20x; see GetSyncMode.
	/// </summary>
	private readonly int _slowForwardSyncMode;
	/// <summary>
	/// Shared cursor time, read by the play thread and provider callbacks, so every access takes
	/// the lock; null means no time is known.
	/// </summary>
	protected DateTime? PlayTime
	{
		get
		{
			lock (_syncRoot)
			{
				return _playTime;
			}
		}
		private set
		{
			lock (_syncRoot)
			{
				_playTime = value;
			}
		}
	}
	private DateTime? _playTime;
	protected double PlaybackSpeed
	{
		get
		{
			lock (_syncRoot)
			{
				return _playbackSpeed;
			}
		}
		private set
		{
			lock (_syncRoot)
			{
				_playbackSpeed = value;
			}
		}
	}
	protected bool IsForward
	{
		get
		{
			lock (_syncRoot)
			{
				return _isForward;
			}
		}
	}
	private readonly IFrameSourceFactory _frameSourceFactory;
	/// <summary>
	/// Fixed at construction and passed to the sync object; separate from the per-playback
	/// direction held in PlayEnabled.
	/// </summary>
	private readonly bool _isForward;
	/// <summary>
	/// Null while no playback is running; otherwise the direction given to StartPlayback, which
	/// PlayFunc uses as forward.
	/// </summary>
	protected bool? PlayEnabled
	{
		get
		{
			lock (_syncRoot)
			{
				return _playEnabled;
			}
		}
		private set
		{
			lock (_syncRoot)
			{
				_playEnabled = value;
			}
		}
	}
	private bool? _playEnabled;
	/// <summary>
	/// Guards the channel map and the state properties; Monitor locks are reentrant, so properties
	/// can be used inside locked blocks.
	/// </summary>
	private readonly object _syncRoot = new();
	private readonly Dictionary<int, IArchiveSearch> _channels = new();
	private double _playbackSpeed = 1;
	public event Action<DateTime?> PlayTimeChanged;
	public event Action<int> ChannelNoFrame;
	public event Action ChannelsLoaded;
	public event Action PlaybackStarting;
	public event Action ProgressChanged;
	public event Action SyncReset;
	public event Action SyncAborted;
	public event Action PlaybackStopped;
	public event Action PlaybackStarted;
	public event Action PlaybackPaused;
	private ThreadWrapper _playThread;
	private readonly CursorSynchronizer _cursorSynchronizer;
	/// <summary>
	/// Replaced after every cancel, because a cancelled source cannot be reused.
	/// </summary>
	private CancellationTokenSource _preloadCancellation = new();
	private readonly bool _synchronizeCursors;
	/// <summary>
	/// A null factory throws; the cursor synchronizer exists only when synchronizeCursors is true,
	/// and its reset and abort events are re-raised here.
	/// </summary>
	public ArchiveExpertFramesReceiver(IFrameSourceFactory archiveProviderCreator, bool isForward, int slowForwardSyncMode, int maxTimeDeviationMs = 3000, bool synchronizeCursors = false)
	{
		if (archiveProviderCreator == null)
		{
			throw new ArgumentNullException(nameof(archiveProviderCreator));
		}

		_frameSourceFactory = archiveProviderCreator;
		_isForward = isForward;
		_maxTimeDeviationMs = maxTimeDeviationMs;
		_slowForwardSyncMode = slowForwardSyncMode;
		_synchronizeCursors = synchronizeCursors;
		if (!synchronizeCursors)
		{
			return;
		}

		_cursorSynchronizer = new CursorSynchronizer();
		_cursorSynchronizer.SyncReset += () => SyncReset?.Invoke();
		_cursorSynchronizer.SyncAborted += () => SyncAborted?.Invoke();
	}

	private void OnPlayTimeChanged(DateTime? playTime)
	{
		PlayTimeChanged?.Invoke(playTime);
	}

	private void OnChannelNoFrame(int channelIndex)
	{
		ChannelNoFrame?.Invoke(channelIndex);
	}

	/// <summary>
	/// Playback is stopped before handlers are cleared and every provider is disposed.
	/// </summary>
	public void Dispose()
	{
		StopPlayback();
		lock (_syncRoot)
		{
			PlayTimeChanged = null;
			ChannelNoFrame = null;
			SyncReset = null;
			SyncAborted = null;
			_cursorSynchronizer?.Dispose();
			foreach (var channel in _channels.Values)
			{
				channel.Dispose();
			}

			_channels.Clear();
		}
	}

	/// <summary>
	/// Stops playback first. A duplicate index returns early, so the handlers passed with it are
	/// not attached. FrameReceived goes through OnFrameReceived, while FrameDisplayed reaches the
	/// caller directly.
	/// </summary>
	public void AddChannel(int channelIndex, Guid channelId, Action<int, Guid, ArchiveDataItem> frameHandler, Action<int, Guid, DateTime, DateTime, List<VideoFragment>> fragmentsHandler, bool useExpert = false)
	{
		StopPlayback();
		lock (_syncRoot)
		{
			if (_channels.ContainsKey(channelIndex))
			{
				return;
			}

			var provider = _frameSourceFactory.CreateProviderForExpert(useExpert, channelId, channelIndex, _synchronizeCursors);
			provider.FragmentsReceived += fragmentsHandler;
			provider.FrameReceived += OnFrameReceived;
			provider.FrameDisplayed += frameHandler;
			_channels.Add(channelIndex, provider);
			// Only providers that are cursors join the synchronizer, and only when it exists.
			if (provider is not IArchiveCursor cursor)
			{
				return;
			}

			_cursorSynchronizer?.AddCursor(cursor);
		}
	}

	/// <summary>
	/// Asks each channel for fragments in the range; the first exception is logged and the
	/// remaining channels are not queried.
	/// </summary>
	public void SetTimeRange(DateTime from, DateTime to)
	{
		lock (_syncRoot)
		{
			try
			{
				foreach (var channel in _channels.Values)
				{
					channel.GetFragmentsInRange(from, to);
				}

			}
			catch (Exception ex)
			{
				ErrorLogger.Log(ex, "fkdkfmufdugfdmk");
			}
		}
	}

	public void RemoveChannel(int channelIndex)
	{
		StopPlayback();
		lock (_syncRoot)
		{
			if (!_channels.ContainsKey(channelIndex))
			{
				return;
			}

			// The provider is disposed only after it has left the synchronizer and the map.
			using (var channel = _channels[channelIndex])
			{
				if (channel is IArchiveCursor cursor)
					_cursorSynchronizer?.RemoveCursor(cursor);
				_channels.Remove(channelIndex);
			}

		}

		// Raised outside the lock, and only when a channel was actually removed.
		ProgressChanged?.Invoke();
	}

	public void ClearChannels()
	{
		StopPlayback();
		lock (_syncRoot)
		{
			_cursorSynchronizer?.ClearCursors();
			foreach (var channel in _channels.Values)
			{
				channel.Dispose();
			}

			_channels.Clear();
		}
	}

	/// <summary>
	/// Clears the direction, so a later PlayFunc needs StartPlayback to set one. Each channel gets
	/// a new session id and a cleared position before seeking. PlaybackStarting fires only when
	/// channels exist.
	/// </summary>
	public void SeekTo(DateTime time)
	{
		StopPlayback();
		lock (_syncRoot)
		{
			PlayEnabled = null;
			PlayTime = time;
			foreach (var channel in _channels.Values)
			{
				channel.SessionId = Guid.NewGuid();
				channel.SeekToPosition(null);
				channel.SeekToTime(time);
			}
		}

		if (_channels.Any())
		{
			PlaybackStarting?.Invoke();
		}
	}

	/// <summary>
	/// Preloading is cancelled before the play thread starts; false raises PlaybackPaused instead
	/// of PlaybackStarted.
	/// </summary>
	public void StartPlayback(bool forward, double speed)
	{
		StopPlayback();
		lock (_syncRoot)
		{
			PlayEnabled = forward;
			PlaybackSpeed = speed;
			CancelPreloading();
			_playThread = ThreadWrapper.Run(PlayFunc, $"{nameof(ArchiveExpertFramesReceiver)} Play",
				ThreadUtils.ThreadMaxStackSize);
		}

		if (forward)
		{
			PlaybackStarted?.Invoke();
		}
		else
		{
			PlaybackPaused?.Invoke();
		}
	}

	/// <summary>
	/// The thread reference is taken under the lock but the thread is interrupted outside it, since
	/// PlayFunc itself takes _syncRoot. PlaybackStopped fires even when nothing was playing.
	/// </summary>
	public void StopPlayback()
	{
		ThreadWrapper playThread = null;
		lock (_syncRoot)
		{
			try
			{
				PlayEnabled = null;
				playThread = _playThread;
				_playThread = null;
				foreach (var channel in _channels.Values)
				{
					channel.Reset();
				}

			}
			catch (Exception ex)
			{
				ErrorLogger.Log(ex, "fkdkfmufdugfdmk");
			}
		}

		if (playThread != null && playThread.IsAlive)
		{
			playThread.InterruptAndStop();
		}

		PlaybackStopped?.Invoke();
	}

	public void ChangeSpeed(double speed)
	{
		// Read before StopPlayback clears it, so playback restarts only if it was running.
		var direction = PlayEnabled;
		StopPlayback();
		lock (_syncRoot)
		{
			PlaybackSpeed = speed;
			if (direction != null)
			{
				StartPlayback((bool)direction, PlaybackSpeed);
			}
		}
	}

	/// <summary>
	/// Returns at once without a direction or play time. It works on a copy of the channel map, so
	/// later adds or removes do not reach the loop. Each channel keeps its current position if that
	/// is near the play time, scaled by speed; otherwise it seeks a link at PlayTime. Interrupt and
	/// abort exceptions end the thread quietly.
	/// </summary>
	private void PlayFunc(ThreadArgs threadArgs)
	{
		try
		{
			var cancellationToken = threadArgs.CancellationToken;
			Dictionary<int, IArchiveSearch> channels;
			if (PlayEnabled == null || PlayTime == null)
			{
				return;
			}

			lock (_syncRoot)
			{
				channels = new Dictionary<int, IArchiveSearch>(_channels);
			}

			foreach (var channel in channels.Values)
			{
				channel.SessionId = Guid.NewGuid();
				FrameLink link;
				using (var current = channel.GetCurrentPosition())
				{
					if (current?.Link != null && IsNearPlayTime(current.Link.timestmp, true))
					{
						link = current.Link;
					}
					else
					{
						link = new FrameLink(channel.ChannelId, PlayTime.Value);
					}
				}
				channel.SeekToPosition(new ArchiveDataItem(channel.SessionId, FrameTypes.Picture, null, link));
			}

			var forward = PlayEnabled.Value;
			var syncId = Guid.NewGuid();
			var syncMode = GetSyncMode(forward);
			var sync = new ArchiveExpertChannelsSync(channels, forward, PlaybackSpeed, IsForward, syncMode, syncId);
			PlayLoop(sync, forward, channels, cancellationToken);
		}
		catch (ThreadInterruptedException)
		{
		}
		catch (ThreadAbortException)
		{
		}
		catch (Exception ex)
		{
			ErrorLogger.Log(ex, "Archive grid play func error occurred.");
		}
	}

	/// <summary>
	/// Runs until cancellation, a null result, or a result whose place index is not in the copied
	/// map.
	/// </summary>
	private void PlayLoop(ArchiveExpertChannelsSync sync, bool forward, Dictionary<int, IArchiveSearch> channels, CancellationToken cancellationToken)
	{
		ArchiveChannelsSyncResult<ArchiveDataItem> result = null;
		try
		{
			if (PlayTime is not { } playTime)
			{
				throw new InvalidOperationException("PlayTime");
			}

			PlaybackStarting?.Invoke();
			result = SkipToPlayTime(sync, forward, playTime, channels, cancellationToken);
			// At default forward speed the synchronizer is paused and then stepped once per frame
			// instead of playing freely.
			if (IsDefaultForwardSpeed(forward, PlaybackSpeed))
			{
				_cursorSynchronizer?.Pause();
				_cursorSynchronizer?.Step();
			}

			ProgressChanged?.Invoke();
			// Delay is computed from each frame's timestamp; only positive delays are slept.
			var timer = new PlaybackTimer(PlaybackSpeed, forward, _maxTimeDeviationMs, -800, true);
			while (!cancellationToken.IsCancellationRequested &&
			       result != null &&
			       channels.TryGetValue(result.PlaceIndex, out var channel) && channel != null)
			{
				using (result)
				{
					if (result.Data?.frame != null)

					{
						var delay = (int)timer.GetDelay(result.Data.frame.FrameWrapper.TimeStamp);
						if (delay > 0)
						{
							Thread.Sleep(delay);
						}
					}

					channel.MoveToPosition(result.Data);
					if (result.Data?.frame != null)
					{
						// Only picture frames become seek positions, but any frame advances
						// PlayTime.
						if (result.Data.FrameType == FrameTypes.Picture)
						{
							channel.SeekToPosition(result.Data);
						}

						PlayTime = result.Data.frame.FrameWrapper.TimeStamp;
					}

					// After each frame, channels whose current frame is outside the speed-scaled
					// tolerance are reported through ChannelNoFrame.
					foreach (var pair in channels.Where(valuePair => valuePair.Value != null))
					{
						using (var current = pair.Value.GetCurrentPosition())
						{
							if (current?.frame is not { } frame)
							{
								continue;
							}

							if (IsNearPlayTime(frame.FrameWrapper.TimeStamp, true))
							{
								continue;
							}

							OnChannelNoFrame(pair.Key);
						}
					}
				}

				if (IsDefaultForwardSpeed(forward, PlaybackSpeed))
				{
					_cursorSynchronizer?.Step();
				}

				PlaybackStarting?.Invoke();
				result = sync.GetNextData();
				ProgressChanged?.Invoke();
			}
		}
		finally
		{
			// Also disposes the result that ended the loop.
			result?.Dispose();
			ProgressChanged?.Invoke();
		}
	}

	/// <summary>
	/// Backward is never default; forward must be within 0.01 of the default speed.
	/// </summary>
	private bool IsDefaultForwardSpeed(bool forward, double speed)
	{
		if (!forward)
		{
			return false;
		}

		return Math.Abs(speed - PlaybackDefaults.DefaultSpeed) < 0.01;
	}

	/// <summary>
	/// Discards results until the first frame at or after playTime going forward, or at or before
	/// it going backward. Example: forward from 10:00:05, frames at 10:00:03 and 10:00:04 are
	/// dropped and 10:00:05 is returned. Service frames move their channel without comparison. Null
	/// data or frame stops the skip. More than 1000 iterations throws, and cancellation returns the
	/// current result.
	/// </summary>
	private ArchiveChannelsSyncResult<ArchiveDataItem>? SkipToPlayTime(
		ArchiveExpertChannelsSync sync, bool forward, DateTime playTime, Dictionary<int, IArchiveSearch> channels,
		CancellationToken cancellationToken)
	{
		var result = sync.GetNextData();
		int attempts = 0;
		while (!cancellationToken.IsCancellationRequested && result != null)
		{
			attempts++;
			if (attempts > 1000)
			{
				throw new Exception("Play Forward/Backward exception 1 sdfkdflfydfdfg dl");
			}

			if (result.Data == null)
			{
				break;
			}

			if (FrameKindChecker.IsServiceFrame(result.Data) &&
			    channels.TryGetValue(result.PlaceIndex, out var channel) &&
			    channel != null)
			{
				channel.MoveToPosition(result.Data);
				result.Dispose();
				result = sync.GetNextData();
			}
			else
			{
				var frame = result.Data.frame;
				if (frame == null)
				{
					break;
				}

				if (!(forward ? frame.FrameWrapper.TimeStamp < playTime : frame.FrameWrapper.TimeStamp > playTime))
				{
					break;
				}

				result.Dispose();
				result = sync.GetNextData();
			}
		}

		return result;
	}

	/// <summary>
	/// Runs on provider callbacks with a copied map. The channel moves only if the frame is within
	/// the unscaled tolerance. The rest runs only once every channel has a position.
	/// </summary>
	private void OnFrameReceived(int channelIndex, Guid sessionId, ArchiveDataItem item)
	{
		Dictionary<int, IArchiveSearch> channels;
		lock (_syncRoot)
		{
			channels = new Dictionary<int, IArchiveSearch>(_channels);
		}

		if (channels.TryGetValue(channelIndex, out var channel) && channel != null && item.frame != null &&
		    IsNearPlayTime(item.frame.FrameWrapper.TimeStamp))
		{
			channel.MoveToPosition(item);
		}

		var anyMissing = false;
		foreach (var pair in channels)
		{
			using (var current = pair.Value.GetCurrentPosition())
			{
				if (current == null)
				{
					anyMissing = true;
				}
			}
		}

		if (!anyMissing)
		{
			// Picks the channel frame nearest PlayTime. When PlayTime is null every distance is
			// infinite, so nothing is picked and every channel is reported below.
			var minDistance = double.PositiveInfinity;
			DateTime? nearestTime = null;
			foreach (var pair in channels)
			{
				using (var current = pair.Value.GetCurrentPosition())
				{
					if (current?.frame == null)
					{
						continue;
					}

					var distance = GetDistanceToPlayTime(current.frame.FrameWrapper.TimeStamp);
					if (distance < minDistance)
					{
						nearestTime = current.frame.FrameWrapper.TimeStamp;
						minDistance = distance;
					}
				}
			}

			if (nearestTime != null)
			{
				var farChannels = new Dictionary<int, IArchiveSearch>();
				foreach (var pair in channels)
				{
					if (pair.Value != null)
					{
						using (var current = pair.Value.GetCurrentPosition())
						{
							if (current?.frame != null && IsNearPlayTime(current.frame.FrameWrapper.TimeStamp))
							{
								continue;
							}
						}
					}

					farChannels.Add(pair.Key, pair.Value);
				}

				// Example: PlayTime 12:00:00, tolerance 3000, A at 12:00:01, B at 12:00:10; A
				// wins, the play time becomes 12:00:01, and B, still 9000 ms away, is reported.
				PlayTime = nearestTime;
				foreach (var pair in farChannels)
				{
					if (pair.Value != null)
					{
						using (var current = pair.Value.GetCurrentPosition())
						{
							if (current?.frame != null && IsNearPlayTime(current.frame.FrameWrapper.TimeStamp))
							{
								// A far channel that the new play time brought within range is
								// re-positioned on a copy of its frame.
								pair.Value.MoveToPosition(current.Clone());
								continue;
							}

							OnChannelNoFrame(pair.Key);
						}
					}
				}
			}
			else
			{
				foreach (var pair in channels)
				{
					if (pair.Value != null)
					{
						OnChannelNoFrame(pair.Key);
					}
				}

				PlayTime = null;
			}

			OnPlayTimeChanged(PlayTime);
			ProgressChanged?.Invoke();
			StartPreloading();
		}
	}

	/// <summary>
	/// At 5x or more, scaling widens the window: speed 6 with 3000 gives 6000 ms. It is false
	/// whenever PlayTime is null.
	/// </summary>
	private bool IsNearPlayTime(DateTime time, bool scaleBySpeed = false)
	{
		double maxDistance = _maxTimeDeviationMs;
		if (scaleBySpeed)
		{
			double speed = PlaybackSpeed;
			if (speed >= 5)
			{
				maxDistance = speed * _maxTimeDeviationMs / 3;
			}
		}

		return GetDistanceToPlayTime(time) <= maxDistance;
	}

	private double GetDistanceToPlayTime(DateTime time)
	{
		if (PlayTime is { } playTime)
		{
			return Math.Abs((time - playTime).TotalMilliseconds);
		}

		return double.PositiveInfinity;
	}

	/// <summary>
	/// Forward below 20x uses the slow mode; backward or 20x and above uses the default.
	/// </summary>
	private int GetSyncMode(bool forward)
	{
		double maxSpeed = 20;
		if (!forward || !(PlaybackSpeed < maxSpeed))
		{
			return SyncModes.Default;
		}

		return _slowForwardSyncMode;
	}

	private void CancelPreloading()
	{
		_preloadCancellation.Cancel();
		_preloadCancellation = new CancellationTokenSource();
	}

	/// <summary>
	/// Runs only with a play time, speed below 5 and a synchronizer. Speed is captured before the
	/// task starts. The token only stops a task that has not started yet.
	/// </summary>
	private void StartPreloading()
	{
		CancelPreloading();
		if (PlayTime == null)
		{
			return;
		}

		var speed = PlaybackSpeed;

		void RunPreload()
		{
			try
			{
				_cursorSynchronizer?.Play(speed);
			}
			catch (Exception ex)
			{
				ErrorLogger.Log(ex, "Error occurred while running preloading task");
			}
		}

		if (speed >= 5)
		{
			return;
		}

		if (_cursorSynchronizer == null)
		{
			return;
		}

		Task.Run(RunPreload, _preloadCancellation.Token);
	}
}
