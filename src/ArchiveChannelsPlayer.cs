/*
 * Plays archived video for several channels, each bound to a place index, in step with one shared
 * sync position. Seeks go to per-channel players, whose seek callbacks land in OnFrameFound; it
 * moves the shared position to the current frame closest to it and raises ChannelRemoved for
 * channels left too far away. Play starts a background thread running PlayLoop, where a channel
 * syncer supplies frames in order, a frame clock paces them, and each shown frame moves the sync
 * position. The player map, position, speed and direction are read and written under one lock, and
 * the loop and callback work on snapshots of the map; most mutating calls first stop any running
 * playback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.Util;
using Gardalor.RealTimeFrameProviding;
using Gardalor;

public class ArchiveChannelsPlayer : IDisposable
{
	/// <summary>
	/// Tolerance in milliseconds for a frame timestamp to count as near the sync position; IsNear
	/// widens it at high speeds.
	/// </summary>
	private readonly int _nearIntervalMs;
	private readonly int _maxBufferedVideoFramesPerChannel;
	/// <summary>
	/// Per-channel players keyed by place index; at most one player per index.
	/// </summary>
	private readonly Dictionary<int, IArchivePlayer> _players = new Dictionary<int, IArchivePlayer>( );
	/// <summary>
	/// Null before the first seek, and after OnFrameFound finds no current frame in any channel;
	/// distances to a null position are infinite.
	/// </summary>
	private DateTime? _syncPosition;
	private Double _playbackSpeed = 1.0;
	private readonly IArchiveReceiverFactory _archiveReceiverFactory;
	private readonly IChannelsConfigReader _channelsConfigReader;
	private readonly IMultiServerConfigReader _multiServerConfigReader;
	private readonly Boolean _canSkipFrames;
	/// <summary>
	/// Null whenever nothing is playing; Stop and SeekTo reset it, and SetSpeed uses it to decide
	/// whether to restart.
	/// </summary>
	private Boolean? _playBackward;
	private Thread _playThread;
	private readonly Object _syncRoot = new Object( );
	public event Action<DateTime?> PositionChanged;
	public event Action<Int32> ChannelRemoved;
	public event Action Stopped;
	/// <summary>
	/// The properties below lock because the play thread and player callbacks read them while
	/// callers change them.
	/// </summary>
	protected DateTime? SyncPosition
	{
		get
		{
			lock( _syncRoot )
				return _syncPosition;
		}
		private set
		{
			lock( _syncRoot )
				_syncPosition = value;
		}
	}

	protected Double PlaybackSpeed
	{
		get
		{
			lock( _syncRoot )
				return _playbackSpeed;
		}
		private set
		{
			lock( _syncRoot )
				_playbackSpeed = value;
		}
	}

	protected Boolean CanSkipFrames
	{
		get
		{
			lock ( _syncRoot )
				return _canSkipFrames;
		}
	}

	protected Boolean? PlayBackward
	{
		get
		{
			lock( _syncRoot )
				return _playBackward;
		}
		private set
		{
			lock( _syncRoot )
				_playBackward = value;
		}
	}

	public ArchiveChannelsPlayer( IArchiveReceiverFactory archiveFramesReceiverFabric, IChannelsConfigReader channelsConfigReader, IMultiServerConfigReader multiServerConfigReader, Boolean canSkipFrames, Int32 maxBufferedVideoFramesPerChannel, Int32 nearIntervalMs = 3000 )
	{
		if( archiveFramesReceiverFabric == null ) throw new ArgumentNullException( "archiveFramesReceiverFabric" );
		if( channelsConfigReader      == null ) throw new ArgumentNullException( "channelsConfigReader" );
		if( multiServerConfigReader   == null ) throw new ArgumentNullException( "multiServerConfigReader" );

		_archiveReceiverFactory                     = archiveFramesReceiverFabric;
		_channelsConfigReader          = channelsConfigReader  ;
		_multiServerConfigReader       = multiServerConfigReader;
		_canSkipFrames       = canSkipFrames;
		_nearIntervalMs                = nearIntervalMs;
		_maxBufferedVideoFramesPerChannel         = maxBufferedVideoFramesPerChannel;
	}

	private void OnPositionChanged( DateTime? position )
	{
		PositionChanged?.Invoke( position );
	}

	private void OnChannelRemoved( Int32 placeIndex )
	{
		ChannelRemoved?.Invoke( placeIndex );
	}

	/// <summary>
	/// Stops playback, detaches event handlers and disposes every player, so the instance cannot be
	/// used afterwards.
	/// </summary>
	public void Dispose( )
	{
		lock( _syncRoot )
		{
			Stop();
			PositionChanged  = null;
			ChannelRemoved = null;
			foreach (var player in _players.Values)
				player.Dispose();
			_players.Clear();
		}
	}

	/// <summary>
	/// Stops playback, then registers a player for the place index; a repeated index is ignored,
	/// but playback stays stopped. The callbacks are wrapped so the place index is passed along
	/// with the channel id. Seek results go to OnFrameFound, and display frames go to
	/// frameCallback.
	/// </summary>
	public void AddChannel( Int32 placeIndex, Guid channelId, Action<Int32, Guid, ArchiveFrame> frameCallback, Action<Int32, Guid, DateTime, DateTime, List<VideoFragment>> fragmentsCallback, Boolean useFrameSource = false )
	{
		lock ( _syncRoot )
		{
			Stop();

			if (_players.ContainsKey(placeIndex))
				return;

			if (useFrameSource)
			{
				// The frame-source player is built from the channel's full config; the other
				// branch uses the receiver factory.
				var channelFullConfig = _channelsConfigReader.FindChannelConfig(channelId);

				var archiveReceiver = new ChannelArchivePlayer(
					new ChannelFrameSource(
						_channelsConfigReader.ServerForChannelResolver,
						_multiServerConfigReader,
						channelFullConfig.ChDef,
						DvrSearchMode.PreferFramesFromExpertPlayer),
					(frameChannelId, frame) => frameCallback(placeIndex, frameChannelId, frame),
					(frameChannelId, frame) => OnFrameFound(placeIndex, frameChannelId, frame),
					(expChannelId, expectedConnectionTime, connectionTime, framesToInsert) => fragmentsCallback(placeIndex, expChannelId, expectedConnectionTime, connectionTime, framesToInsert)
				);

				_players.Add(placeIndex, archiveReceiver);
			}
			else
			{
				var legacyReceiver = new LegacyArchivePlayer(
					_archiveReceiverFactory,
					channelId,
					null
				);

				legacyReceiver.SetFragmentsCallback(
					(expChannelId, expectedConnectionTime, connectionTime, framesToInsert) => fragmentsCallback(placeIndex, expChannelId, expectedConnectionTime, connectionTime, framesToInsert)
				);

				legacyReceiver.SetSeekFrameCallback(
					(frameChannelId, frame) => OnFrameFound(placeIndex, frameChannelId, frame)
				);

				legacyReceiver.SetDisplayFrameCallback(
					(frameChannelId, frame) => frameCallback(placeIndex, frameChannelId, frame)
				);

				_players.Add(placeIndex, legacyReceiver);
			}
		}
	}

	/// <summary>
	/// Forwards the range to every player without stopping playback; any exception is logged and
	/// not rethrown, so players after the failing one get no range.
	/// </summary>
	public void SetPlaybackRange( DateTime from, DateTime to )
	{
		lock ( _syncRoot )
			try
			{
				foreach (var receiver in _players.Values)
					receiver.PlayRange( from, to );
			}
			catch (Exception ex)
			{
				ErrorLogger.Log(ex, "fkdkfmufdugfdmk");
			}
	}

	public void RemoveChannel( Int32 placeIndex )
	{
		lock ( _syncRoot )
		{
			Stop();
			if (!_players.ContainsKey(placeIndex))
				return;
			_players[placeIndex].Dispose();
			_players.Remove(placeIndex);
		}
	}

	public void RemoveAllChannels( )
	{
		lock ( _syncRoot )
		{
			Stop();
			foreach (var player in _players.Values)
				player.Dispose();
			_players.Clear();
		}
	}

	/// <summary>
	/// Each player gets a new session id and an empty current frame before seeking, so results of
	/// earlier requests can be told apart. Direction is cleared, so a later SetSpeed will not
	/// resume playback.
	/// </summary>
	public void SeekTo( DateTime timestamp )
	{
		lock ( _syncRoot )
		{
			Stop();
			PlayBackward = null;
			SyncPosition = timestamp;

			foreach (var receiver in _players.Values)
			{
				receiver.SessionId = Guid.NewGuid();
				receiver.SetCurrent(default(ArchiveFrame));
				receiver.SeekTo(timestamp);
			}
		}
	}

	/// <summary>
	/// Each call replaces any running play thread with a new one that begins at the current sync
	/// position.
	/// </summary>
	public void Play( Boolean backward, Double speed )
	{
		lock ( _syncRoot )
		{
			Stop();
			PlayBackward = backward;
			PlaybackSpeed     = speed;
			_playThread     = ThreadUtils.CreateThread( PlayLoop, "ArchiveExpertFramesReceiver Play" );
			_playThread.Start();
		}
	}

	/// <summary>
	/// The thread is taken and cleared under the lock, so a repeated Stop finds no thread; it is
	/// interrupted and aborted after the lock block, and PlayLoop swallows both exceptions.
	/// </summary>
	public void Stop( )
	{
		Thread thread = null;

		lock ( _syncRoot )
			try
			{
				PlayBackward = null;
				thread = _playThread;
				_playThread = null;
				foreach (var player in _players.Values)
					player.Stop();
			}
		catch (Exception ex)
		{
			ErrorLogger.Log(ex, "fkdkfmufdugfdmk");
		}

		if (thread != null && thread.IsAlive)
		{
			thread.Interrupt();
			thread.Abort();
		}
	}

	/// <summary>
	/// The direction is read before Stop because Stop clears it; playback restarts only if it was
	/// running, and otherwise only the stored speed changes.
	/// </summary>
	public void SetSpeed( Double speed )
	{
		lock ( _syncRoot )
		{
			Boolean? backward = PlayBackward;
			Stop();
			PlaybackSpeed = speed;
			if( backward != null )
				Play( backward.Value, PlaybackSpeed );
		}
	}

	/// <summary>
	/// Plays frames until the syncer runs out or yields a place index that is not in the snapshot.
	/// Each player's current frame becomes a starting point for the syncer, which must be created
	/// after those points are set.
	/// </summary>
	private void PlayLoop( )
	{
		var channelRequestParams = new List<IArchivePlayer>();
		try
		{
			var inBackward = PlayBackward;

			if (inBackward == null)
				return;

			Dictionary<Int32, IArchivePlayer> receivers;
			DateTime? currentTimeStamp;

			lock( _syncRoot )
			{
				// A snapshot, so channels added or removed later do not affect this run.
				receivers = new Dictionary<Int32, IArchivePlayer>( _players );

				currentTimeStamp = SyncPosition;
			}

			if (currentTimeStamp == null)
				return;

			var playSessionId = Guid.NewGuid();

			foreach (var receiver in receivers.Values)
			{
				receiver.SessionId = Guid.NewGuid( );

				FrameLink frameLink;

				using (var currentFrame = receiver.GetCurrentResult( ))
				{
					// A current frame near the sync position (speed-scaled) keeps its link, so
					// playback continues from it; otherwise a new link at the sync position is
					// used.
					if (currentFrame != null
						&& currentFrame.Link != null
						&& IsNear(currentFrame.Link.timestmp, true) == true)
					{
						frameLink = currentFrame.Link;
					}
					else
					{
						frameLink = new FrameLink( receiver.ChannelId, SyncPosition.Value, null );
					}
				}

				receiver.SetCurrent( new ArchiveFrame( receiver.SessionId, FrameTypes.Picture, null, frameLink, null ) );
				channelRequestParams.Add(receiver);
			}

			var syncer = new ArchiveExpertChannelsSync(
				receivers,
				inBackward.Value,
				PlaybackSpeed,
				CanSkipFrames,
				_maxBufferedVideoFramesPerChannel,
				playSessionId,
				true,
				null);
			
			var nextSyncResult = syncer.GetNextData();

			try
			{
				const int loopCheckMaxReqCount = 1000;
				int loopCheckReqCount = 0;

				// Skips frames that lie behind the sync position in the playing direction: forward
				// it drops frames earlier than the position, backward later ones. After 1000
				// skipped frames it throws, and the outer catch logs this.
				while (nextSyncResult != null
					&& nextSyncResult.Data != null
					&& nextSyncResult.Data.frame != null
					&& ((inBackward.Value == false
						&& nextSyncResult.Data.frame.FrameWrapper.TimeStamp < SyncPosition.Value)
						|| (inBackward.Value == true
						&& nextSyncResult.Data.frame.FrameWrapper.TimeStamp > SyncPosition.Value)))
				{
					if (loopCheckReqCount >= loopCheckMaxReqCount)
						throw new Exception("Play Forward/Backward exception 1 sdfkdflfydfdfg dl");

					nextSyncResult.Data.Dispose();

					nextSyncResult = syncer.GetNextData();

					++loopCheckReqCount;
				}

				// Paces output: the sleep interval returned for each frame timestamp reflects
				// speed and direction.
				var speedCalculator = new FrameClock(PlaybackSpeed, inBackward.Value, _nearIntervalMs, -800, true);

				while (nextSyncResult != null)
				{
					IArchivePlayer receiver;
					if (receivers.TryGetValue(nextSyncResult.PlaceIndex, out receiver) == false || receiver == null)
						break;													// в результате расчетов нет кадра для этого потока

					if (nextSyncResult.Data != null
						&& nextSyncResult.Data.frame != null)
					{
						receiver.SetCurrent(nextSyncResult.Data);

						// Each shown frame moves the shared position, so seeks, IsNear checks and
						// PositionChanged listeners follow playback.
						SyncPosition = nextSyncResult.Data.frame.FrameWrapper.TimeStamp;

						var sleepInterval = (int)speedCalculator.GetSleepInterval(nextSyncResult.Data.frame.FrameWrapper.TimeStamp);
						if (sleepInterval > 0)
							Thread.Sleep(sleepInterval);
					}

					receiver.AddResult(nextSyncResult.Data);

					// After each frame, any channel whose current frame falls outside the
					// speed-scaled tolerance raises ChannelRemoved.
					foreach (var kvpair in receivers)
					{
						if (kvpair.Value == null)
							continue;

						using ( var current = kvpair.Value.GetCurrentResult( ) )
						{
							if (current != null && current.frame != null)
							{
								if (IsNear(current.frame.FrameWrapper.TimeStamp, true) == false)
									OnChannelRemoved( kvpair.Key );
							}
						}
					}

					if (nextSyncResult.Data != null)
						nextSyncResult.Data.Dispose();

					nextSyncResult = syncer.GetNextData();
				}
			}
			finally
			{
				// Disposes data still held when the loop leaves through break or an exception.
				if (nextSyncResult != null && nextSyncResult.Data != null)
					nextSyncResult.Data.Dispose();
			}
		}
		catch (ThreadInterruptedException )
		{
		}
		catch (ThreadAbortException )
		{
		}
		catch (Exception ex)
		{
			ErrorLogger.Log(ex, "dfidfkmdfgdfjdfkf");
		}
	}

	/// <summary>
	/// Handles a frame found by a player's seek. The frame is stored only if it is near the
	/// unscaled position. Nothing else happens until every player has a current result. Then the
	/// position moves to the current frame closest to it, and channels still far from it raise
	/// ChannelRemoved.
	/// </summary>
	private void OnFrameFound( Int32 placeIndex, Guid channelId, ArchiveFrame frame )
	{
		Dictionary<Int32, IArchivePlayer> players;
		lock( _syncRoot )
		{
			players = new Dictionary<Int32, IArchivePlayer>( _players );
		}

		IArchivePlayer receiver;
		if (players.TryGetValue(placeIndex, out receiver)
			&& receiver != null
			&& frame.frame != null
			&& IsNear(frame.frame.FrameWrapper.TimeStamp) == true)
			receiver.AddResult( frame );

		Boolean shouldResetCh = false;
		foreach (var kvpair in players)
		{
			using (var current = kvpair.Value.GetCurrentResult())
			{
				if (current == null)
					shouldResetCh = true;
			}
		}

		if (shouldResetCh == false)
		{
			// Example with a 3000 ms tolerance and position 10:00:00: current frames at 10:00:01
			// and 10:00:05 are 1000 and 5000 ms away, so the position becomes 10:00:01.
			var minDistance = Double.PositiveInfinity;
			DateTime? newCurrentTimeStamp = null;
			foreach (var kvpair in players)
				using ( var current = kvpair.Value.GetCurrentResult( ) )
				{
					if (current != null && current.frame != null)
					{
						var distance = GetDistanceMs( current.frame.FrameWrapper.TimeStamp );
						if (distance < minDistance)
						{
							newCurrentTimeStamp = current.frame.FrameWrapper.TimeStamp;
							minDistance   = distance;
						}
					}
				}

			if (newCurrentTimeStamp != null)
			{
				// Collects players whose current frame is not near the old position; in the
				// example only the 10:00:05 channel is collected.
				var receivers = new Dictionary<Int32, IArchivePlayer>();
				foreach (var kvpair in players)
				{
					if (kvpair.Value != null)
						using ( var current = kvpair.Value.GetCurrentResult( ) )
							if (current != null && current.frame != null && IsNear(current.frame.FrameWrapper.TimeStamp) == true)
								continue;

					receivers.Add(kvpair.Key, kvpair.Value);
				}

				SyncPosition = newCurrentTimeStamp;

				foreach (var kvpair in receivers)
				{
					// Checked again against the new position: near frames are re-added as clones;
					// others, like 10:00:05 at 4000 ms, raise ChannelRemoved.
					if (kvpair.Value != null)
						using ( var current = kvpair.Value.GetCurrentResult( ) )
							if (current != null && current.frame != null && IsNear(current.frame.FrameWrapper.TimeStamp) == true)
								kvpair.Value.AddResult( current.Clone( ) );
							else
								OnChannelRemoved( kvpair.Key );
				}

			}
			else
			{
				// No channel has a frame, so every channel is reported removed and the position is
				// cleared.
				foreach (var kvpair in players)
					if (kvpair.Value != null)
						OnChannelRemoved( kvpair.Key );
				
				SyncPosition = null;
			}

			OnPositionChanged(SyncPosition);
		}
	}

	/// <summary>
	/// Example with the default 3000 ms: at speed 6 the tolerance becomes 6 × 3000 / 3 = 6000 ms,
	/// while below speed 5 it stays 3000 ms. A null position always gives false.
	/// </summary>
	private Boolean IsNear( DateTime timestamp, Boolean scaleBySpeed = false )
	{
		Double nearInterval = _nearIntervalMs;

		if (scaleBySpeed == true)
		{
			var inverseSpeed = PlaybackSpeed;
			if (inverseSpeed >= 5.0)
				nearInterval = inverseSpeed * _nearIntervalMs / 3.0;
		}

		return this.GetDistanceMs(timestamp) <= nearInterval;
	}

	/// <summary>
	/// Absolute gap in milliseconds, or infinity when there is no sync position.
	/// </summary>
	private Double GetDistanceMs( DateTime timestamp )
	{
		return SyncPosition == null ? Double.PositiveInfinity : Math.Abs( ( timestamp - SyncPosition.Value ).TotalMilliseconds );
	}
}
