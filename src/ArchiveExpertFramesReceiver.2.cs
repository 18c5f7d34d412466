/*
 * Plays archive video for several place-indexed players in step, keeping each one near a shared
 * play time. Most public calls take one lock and stop any running playback before changing players
 * or position. Play starts a background thread that points every player at the play time, drops
 * frames that come before it through an ArchiveExpertChannelsSync, and then paces the remaining
 * frames with a PlaybackTimer. Frames that arrive through the players' FrameReceived event go to
 * OnFrameReceived, which moves the play time to the closest available frame and reports channels
 * that are too far away. An optional ChannelSync forwards its sync events and is ticked at normal
 * forward speed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Util;

public class ArchiveExpertFramesReceiver : IDisposable
{
    /// <summary>
    /// Tolerance in milliseconds between a frame's timestamp and PlayTime for that frame to count
    /// as in sync. IsWithinThreshold can widen it by speed, and PlaybackTimer also receives it.
    /// </summary>
    private readonly int _syncThresholdMs;
    /// <summary>
    /// GetQueueSize returns this only for forward play below 20x speed.
    /// </summary>
    private readonly int _lowSpeedQueueSize;
    /// <summary>
    /// Null means there is no position yet: PlayThreadProc returns at once and RunPlayback throws
    /// while it is null.
    /// </summary>
    private DateTime? _playTime;
    private readonly IFrameProviderFactory _providerFactory;
    private readonly bool _isBackward;

    /// <summary>
    /// Every accessor below locks _syncRoot so the play thread, frame callbacks and public calls
    /// read consistent values. The lock is reentrant, so calls made while the lock is already held
    /// do not deadlock.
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

    protected bool IsBackward
    {
        get
        {
            lock (_syncRoot)
            {
                return _isBackward;
            }
        }
    }

    /// <summary>
    /// Null whenever nothing is playing, because Stop and SeekTo clear it. SetSpeed reads it to
    /// decide whether to restart playback.
    /// </summary>
    protected bool? PlayingForward
    {
        get
        {
            lock (_syncRoot)
            {
                return _playingForward;
            }
        }

        private set
        {
            lock (_syncRoot)
            {
                _playingForward = value;
            }
        }
    }

    private readonly object _syncRoot = new object();
    /// <summary>
    /// Keyed by place index, so each place holds at most one player. AddExpert ignores a second add
    /// for the same index.
    /// </summary>
    private readonly Dictionary<int, IArchivePlayer> _players = new Dictionary<int, IArchivePlayer>();
    private double _playbackSpeed = 1;
    private bool? _playingForward;
    /// <summary>
    /// Only Play assigns this. Stop detaches it under the lock and then interrupts it.
    /// </summary>
    private Thread _playThread;
    private readonly ChannelSync _channelSync;
    private readonly bool _useChannelSync;
    /// <summary>
    /// Replaced by Play and StartPreload. Cancelling the old source stops a queued preload task
    /// only if that task has not started yet.
    /// </summary>
    private CancellationTokenSource _preloadCancellation = new CancellationTokenSource();

    /// <summary>
    /// ChannelSync is created only when useChannelSync is true; otherwise every later
    /// _channelSync?. call does nothing. The lambdas read this object's events when they fire, so
    /// handlers added after construction still receive them.
    /// </summary>
    public ArchiveExpertFramesReceiver(IFrameProviderFactory archiveProviderCreator, bool isBackward, int queueSize, int syncThresholdMs = 3000, bool useChannelSync = false)
    {
        if (archiveProviderCreator == null)
        {
            throw new ArgumentNullException("archiveProviderCreator");
        }

        _providerFactory = archiveProviderCreator;
        _isBackward = isBackward;
        _syncThresholdMs = syncThresholdMs;
        _lowSpeedQueueSize = queueSize;
        _useChannelSync = useChannelSync;
        if (!useChannelSync)
        {
            return;
        }
        _channelSync = new ChannelSync();
        _channelSync.SyncStarted += () => SyncStarted?.Invoke();
        _channelSync.SyncFinished += () => SyncFinished?.Invoke();
    }

    public event Action<DateTime?> PlayTimeChanged;

    public event Action<int> ChannelSkipped;

    public event Action Updated;

    public event Action Buffering;

    public event Action StepCompleted;

    public event Action SyncStarted;

    public event Action SyncFinished;

    private void OnPlayTimeChanged(DateTime? playTime) => PlayTimeChanged?.Invoke(playTime);

    private void OnChannelSkipped(int placeIndex) => ChannelSkipped?.Invoke(placeIndex);

    /// <summary>
    /// Stops playback first so the play thread is no longer stepping through players that are about
    /// to be disposed.
    /// </summary>
    public void Dispose()
    {
        lock (_syncRoot)
        {
            Stop();
            PlayTimeChanged = null;
            ChannelSkipped = null;
            SyncStarted = null;
            SyncFinished = null;
            _channelSync?.Dispose();
            foreach (var expert in _players.Values)
            {
                expert.Dispose();
            }
            _players.Clear();
        }
    }

    /// <summary>
    /// Stops playback, so callers must call Play again afterwards. The player's FrameReceived event
    /// feeds OnFrameReceived, while the caller's frameHandler is attached to FrameReady.
    /// </summary>
    public void AddExpert(int placeIndex, Guid expertId, Action<int, Guid, ArchiveFrameItem> frameHandler, Action<int, Guid, DateTime, DateTime, List<VideoFragment>> fragmentsHandler, bool secondary = false)
    {
        lock (_syncRoot)
        {
            Stop();
            if (_players.ContainsKey(placeIndex))
            {
                return;
            }
            var player = _providerFactory.CreateProviderForExpert(secondary, expertId, placeIndex, _useChannelSync);
            player.FragmentsLoaded += fragmentsHandler;
            player.FrameReceived += OnFrameReceived;
            player.FrameReady += frameHandler;
            _players.Add(placeIndex, player);
            if (player is IPlaybackControl playbackControl)
            {
                _channelSync?.Add(playbackControl);
            }
        }
    }

    /// <summary>
    /// Does not stop playback. An exception is logged and ends the loop, so players after the
    /// failing one keep their old range.
    /// </summary>
    public void SetTimeRange(DateTime start, DateTime end)
    {
        lock (_syncRoot)
        {
            try
            {
                foreach (var player in _players.Values)
                {
                    player.SetRange(start, end);
                }
            }
            catch (Exception e)
            {
                LogHost.LogException(e, @"fkdkfmufdugfdmk");
            }
        }
    }

    /// <summary>
    /// The using block disposes the player after it leaves the ChannelSync and the dictionary.
    /// StepCompleted is raised only when a player was actually removed.
    /// </summary>
    public void RemoveExpert(int placeIndex)
    {
        lock (_syncRoot)
        {
            Stop();
            if (!_players.ContainsKey(placeIndex))
            {
                return;
            }
            using (var disp = _players[placeIndex])
            {
                if (disp is IPlaybackControl playbackControl)
                {
                    _channelSync?.Remove(playbackControl);
                }
                _players.Remove(placeIndex);
            }
        }
        StepCompleted?.Invoke();
    }

    public void ClearExperts()
    {
        lock (_syncRoot)
        {
            Stop();
            _channelSync?.Clear();
            foreach (var player in _players.Values)
            {
                player.Dispose();
            }
            _players.Clear();
        }
    }

    /// <summary>
    /// Each player gets a new SessionId, has its position cleared with Seek(null), and is given the
    /// new start time. Buffering is raised only when there is at least one player.
    /// </summary>
    public void SeekTo(DateTime time)
    {
        lock (_syncRoot)
        {
            Stop();
            PlayingForward = null;
            PlayTime = time;
            foreach (var player in _players.Values)
            {
                player.SessionId = Guid.NewGuid();
                player.Seek(null);
                player.SetStartTime(time);
            }
        }
        if (_players.Any())
        {
            Buffering?.Invoke();
        }
    }

    /// <summary>
    /// The previous thread is stopped before the new direction and speed are stored, because Stop
    /// resets PlayingForward to null.
    /// </summary>
    public void Play(bool forward, double speed)
    {
        lock (_syncRoot)
        {
            Stop();
            PlayingForward = forward;
            PlaybackSpeed = speed;
            ResetPreloadCancellation();
            _playThread = ThreadUtils.CreateThread(PlayThreadProc, @"ArchiveExpertFramesReceiver Play");
            _playThread.Start();
        }
    }

    /// <summary>
    /// The thread is interrupted and aborted after the lock is released. Interrupt wakes it from
    /// Thread.Sleep, and PlayThreadProc quietly catches both exceptions.
    /// </summary>
    public void Stop()
    {
        Thread thread = null;
        lock (_syncRoot)
        {
            try
            {
                PlayingForward = null;
                thread = _playThread;
                _playThread = null;
                foreach (var player in _players.Values)
                {
                    player.Stop();
                }
            }
            catch (Exception e)
            {
                LogHost.LogException(e, @"fkdkfmufdugfdmk");
            }
        }
        if (thread != null && thread.IsAlive)
        {
            thread.Interrupt();
            thread.Abort();
        }
    }

    /// <summary>
    /// The direction is read before Stop clears it. For example, while playing forward at 1x,
    /// SetSpeed(4) restarts with Play(true, 4); while stopped, only the speed is stored.
    /// </summary>
    public void SetSpeed(double speed)
    {
        lock (_syncRoot)
        {
            var forward = PlayingForward;
            Stop();
            PlaybackSpeed = speed;
            if (forward != null)
            {
                Play(forward.Value, PlaybackSpeed);
            }
        }
    }

    /// <summary>
    /// Runs on the play thread and works on a copy of _players, so adding or removing players does
    /// not disturb this run.
    /// </summary>
    private void PlayThreadProc()
    {
        try
        {
            var forward = PlayingForward;
            var notReady = forward == null || !PlayTime.HasValue;
            if (notReady)
            {
                return;
            }
            Dictionary<int, IArchivePlayer> players;
            lock (_syncRoot)
            {
                players = new Dictionary<int, IArchivePlayer>(_players);
            }
            foreach (var player in players.Values)
            {
                player.SessionId = Guid.NewGuid();
                FrameLink frameLink;
                using (var frame = player.GetPosition())
                {
                    // A player keeps its current frame if it lies within the speed-scaled
                    // threshold of PlayTime. Otherwise a new link at PlayTime on the player's
                    // channel is used.
                    var useCurrent = frame?.Link != null && IsWithinThreshold(frame.Link.timestmp, true);
                    frameLink = useCurrent
                        ? frame.Link
                        : new FrameLink(player.ChannelId, PlayTime.Value, null);
                }
                player.Seek(new ArchiveFrameItem(
                    player.SessionId,
                    FrameTypes.Picture,
                    null,
                    frameLink,
                    null));
            }
            var playForward = PlayingForward.Value;
            var syncId = Guid.NewGuid();
            // The queue size depends on direction and speed; see GetQueueSize.
            var count = GetQueueSize(playForward);
            var channelSyncProvider = new ArchiveExpertChannelsSync(players, playForward, PlaybackSpeed, IsBackward, count, syncId, true, null);
            RunPlayback(channelSyncProvider, playForward, players);
        }
        catch (ThreadInterruptedException)
        {
        }
        catch (ThreadAbortException)
        {
        }
        catch (Exception exception)
        {
            LogHost.LogException(exception, @"Archive grid play func error occurred.");
        }
    }

    /// <summary>
    /// First skips to PlayTime. Then, for each frame, it sleeps as the timer asks, applies the
    /// frame to its player, advances PlayTime, and reports channels that have drifted.
    /// </summary>
    private void RunPlayback(ArchiveExpertChannelsSync channelsSync, bool forward, Dictionary<int, IArchivePlayer> players)
    {
        ArchiveChannelsSyncResult<ArchiveFrameItem> result = null;
        try
        {
            if (PlayTime == null)
            {
                throw new InvalidOperationException(@"PlayTime");
            }
            Buffering?.Invoke();
            result = SkipToPlayTime(channelsSync, forward, PlayTime.Value, players);
            // ChannelSync is paused and ticked only during forward play at the default scale.
            if (IsNormalForwardSpeed(forward, PlaybackSpeed))
            {
                _channelSync?.Pause();
                _channelSync?.Tick();
            }
            StepCompleted?.Invoke();
            var timer = new PlaybackTimer(
                PlaybackSpeed,
                forward,
                _syncThresholdMs,
                -800,
                true);
            // The loop ends when the sync returns null, or when a result names a place that is not
            // in the snapshot.
            while (result != null)
            {
                IArchivePlayer player;
                if (!players.TryGetValue(result.PlaceIndex, out player))
                {
                    break;
                }
                if (player == null)
                {
                    return;
                }
                using (result)
                {
                    if (result.Data?.frame != null)
                    {
                        // The timer turns the frame timestamp into a wait in milliseconds. Zero or
                        // negative values mean the frame is already due.
                        var delay = (int) timer.GetDelay(result.Data.frame.FrameWrapper.TimeStamp);
                        if (delay > 0)
                        {
                            Thread.Sleep(delay);
                        }
                    }
                    // Every result is handed to SeekTo. Picture frames are also passed to Seek,
                    // and only results carrying a frame move PlayTime.
                    player.SeekTo(result.Data);
                    if (result.Data?.frame != null)
                    {
                        if (result.Data.FrameType == FrameTypes.Picture)
                        {
                            player.Seek(result.Data);
                        }
                        PlayTime = result.Data.frame.FrameWrapper.TimeStamp;
                    }
                    // After each step, any player whose current frame is beyond the speed-scaled
                    // threshold from the new PlayTime raises ChannelSkipped.
                    foreach (var pair in players.Where(valuePair => valuePair.Value != null))
                    {
                        using (var position = pair.Value.GetPosition())
                        {
                            var frame = position?.frame;
                            if (frame == null)
                            {
                                continue;
                            }
                            if (IsWithinThreshold(frame.FrameWrapper.TimeStamp, true))
                            {
                                continue;
                            }
                            OnChannelSkipped(pair.Key);
                        }
                    }
                }
                if (IsNormalForwardSpeed(forward, PlaybackSpeed))
                {
                    _channelSync?.Tick();
                }
                Buffering?.Invoke();
                result = channelsSync.GetNextData();
                StepCompleted?.Invoke();
            }
        }
        finally
        {
            // Disposes a result still held when the loop ends through break, return or an
            // exception. StepCompleted fires in every case.
            result?.Dispose();
            StepCompleted?.Invoke();
        }
    }

    /// <summary>
    /// True only for forward play at a speed within 0.01 of DisplayConstants.DefaultScale.
    /// </summary>
    private bool IsNormalForwardSpeed(bool forward, double speed)
    {
        if (!forward)
        {
            return false;
        }
        return Math.Abs(speed - DisplayConstants.DefaultScale) < 0.01;
    }

    /// <summary>
    /// Discards frames that come before playTime when playing forward, or after it when playing
    /// backward. Pass-through items are applied with SeekTo and skipped. The loop returns the first
    /// frame at or past playTime, or a result with no data or no frame, or null. Example: forward
    /// with playTime 10:00:05 drops frames at 10:00:03 and 10:00:04 and returns 10:00:05. More than
    /// 1000 steps throws.
    /// </summary>
    private ArchiveChannelsSyncResult<ArchiveFrameItem> SkipToPlayTime(ArchiveExpertChannelsSync channelsSync, bool forward, DateTime playTime, Dictionary<int, IArchivePlayer> players)
    {
        var result = channelsSync.GetNextData();
        var iterations = 0;
        while (result != null)
        {
            iterations++;
            if (iterations > 1000)
            {
                throw new Exception("Play Forward/Backward exception 1 sdfkdflfydfdfg dl");
            }
            if (result.Data == null)
            {
                break;
            }
            if (FrameFilter.IsPassThrough(result.Data) && players.TryGetValue(result.PlaceIndex, out var player) && player != null)
            {
                player.SeekTo(result.Data);
                result.Dispose();
                result = channelsSync.GetNextData();
                continue;
            }
            var frame = result.Data.frame;
            if (frame == null)
            {
                break;
            }
            var enough = forward
                ? frame.FrameWrapper.TimeStamp < playTime
                : frame.FrameWrapper.TimeStamp > playTime;
            if (!enough)
            {
                break;
            }
            result.Dispose();
            result = channelsSync.GetNextData();
        }
        return result;
    }

    /// <summary>
    /// Can run outside the lock on any thread that raises a player's event, so it works on a copy
    /// of _players.
    /// </summary>
    private void OnFrameReceived(int placeIndex, Guid sessionId, ArchiveFrameItem item)
    {
        Dictionary<int, IArchivePlayer> players;
        lock (_syncRoot)
        {
            players = new Dictionary<int, IArchivePlayer>(_players);
        }
        // The incoming item is applied only if its frame is within the fixed threshold of the
        // current PlayTime.
        if (players.TryGetValue(placeIndex, out var player) && player != null && item.frame != null && IsWithinThreshold(item.frame.FrameWrapper.TimeStamp))
        {
            player.SeekTo(item);
        }
        // Nothing more happens until every player reports a position.
        var hasEmpty = false;
        foreach (var pair in players)
        {
            using (var position = pair.Value.GetPosition())
            {
                if (position == null)
                {
                    hasEmpty = true;
                }
            }
        }
        if (!hasEmpty)
        {
            // Finds the player frame closest to PlayTime. When PlayTime is null, every distance is
            // infinite and no frame qualifies.
            var mindiff = double.PositiveInfinity;
            DateTime? closestTime = null;
            foreach (var pair in players)
            {
                using (var position = pair.Value.GetPosition())
                {
                    if (position?.frame == null)
                    {
                        continue;
                    }
                    var diff = GetDistanceToPlayTime(position.frame.FrameWrapper.TimeStamp);
                    if (diff >= mindiff)
                    {
                        continue;
                    }
                    closestTime = position.frame.FrameWrapper.TimeStamp;
                    mindiff = diff;
                }
            }
            if (closestTime != null)
            {
                // Collects players whose frame is missing or outside the threshold, measured
                // against the old PlayTime.
                var experts = new Dictionary<int, IArchivePlayer>();
                foreach (var pair in players)
                {
                    if (pair.Value != null)
                    {
                        using (var position = pair.Value.GetPosition())
                        {
                            var frame = position?.frame;
                            if (frame != null)
                            {
                                if (IsWithinThreshold(position.frame.FrameWrapper.TimeStamp))
                                {
                                    continue;
                                }
                            }
                        }
                    }
                    experts.Add(pair.Key, pair.Value);
                }
                // PlayTime moves before the second check, so collected players are measured again
                // against the closest frame's time. Those now within range keep a clone of their
                // position; the rest raise ChannelSkipped.
                PlayTime = closestTime;
                foreach (var pair in experts)
                {
                    if (pair.Value != null)
                    {
                        using (var position = pair.Value.GetPosition())
                        {
                            var frame = position?.frame;
                            if (frame != null)
                            {
                                if (IsWithinThreshold(position.frame.FrameWrapper.TimeStamp))
                                {
                                    pair.Value.SeekTo(position.Clone());
                                    continue;
                                }
                            }
                            OnChannelSkipped(pair.Key);
                        }
                    }
                }
            }
            else
            {
                // No player has a frame near a known PlayTime, so every player is reported as
                // skipped and PlayTime is cleared.
                foreach (var pair in players)
                {
                    if (pair.Value != null)
                    {
                        OnChannelSkipped(pair.Key);
                    }
                }
                PlayTime = null;
            }
            OnPlayTimeChanged(PlayTime);
            StepCompleted?.Invoke();
            // Listeners are told the new time and the completed step before preloading starts.
            StartPreload();
        }
    }

    /// <summary>
    /// Without scaling, the barrier is _syncThresholdMs. With scaling at speed 5 or more it becomes
    /// speed × threshold / 3; for example, 3000 ms at 6x gives 6000 ms. A null PlayTime always
    /// yields false.
    /// </summary>
    private bool IsWithinThreshold(DateTime time, bool scaleWithSpeed = false)
    {
        var barrier = (double) _syncThresholdMs;
        if (scaleWithSpeed)
        {
            double speed = PlaybackSpeed;
            if (speed >= 5)
            {
                barrier = speed * _syncThresholdMs / 3;
            }
        }
        return GetDistanceToPlayTime(time) <= barrier;
    }

    private double GetDistanceToPlayTime(DateTime time)
    {
        var playTime = PlayTime;
        if (playTime != null)
        {
            return Math.Abs((time - playTime.Value).TotalMilliseconds);
        }
        return double.PositiveInfinity;
    }

    /// <summary>
    /// Backward play uses the high-speed queue size at every speed; forward play uses it only at
    /// 20x or faster.
    /// </summary>
    private int GetQueueSize(bool forward)
    {
        var speedLimit = 20d;
        if (forward && PlaybackSpeed < speedLimit)
        {
            return _lowSpeedQueueSize;
        }
        return ArchiveCacheSettings.MaxDistributorQueueSizeAtHighSpeed;
    }

    /// <summary>
    /// Cancels any preload task still queued from an earlier call before issuing a fresh token.
    /// </summary>
    private void ResetPreloadCancellation()
    {
        _preloadCancellation.Cancel();
        _preloadCancellation = new CancellationTokenSource();
    }

    /// <summary>
    /// Passes the speed to ChannelSync on a pool thread, but only when PlayTime is set, the speed
    /// is below 5, and channel sync is enabled. Errors are logged rather than thrown.
    /// </summary>
    private void StartPreload()
    {
        ResetPreloadCancellation();
        if (PlayTime == null)
        {
            return;
        }
        var speed = PlaybackSpeed;
        if (speed >= 5)
        {
            return;
        }
        if (_channelSync == null)
        {
            return;
        }
        Task.Run(() =>
        {
            try
            {
                _channelSync?.SetSpeed(speed);
            }
            catch (Exception exception)
            {
                LogHost.LogException(exception, @"Error occurred while running preloading task");
            }
        }, _preloadCancellation.Token);
    }
}
