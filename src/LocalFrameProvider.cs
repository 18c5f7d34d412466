/*
 * Serves archived frames for one source by combining a fragments receiver with a replaceable
 * FrameStreamer, and re-raises streamer frames as FrameFound (loop) or FrameProduced (timed).
 * FindVideoFrame, Play and RequestNextFrames each build search criteria, stop the current streamer
 * and store the criteria in the switcher under _lockRestart. A new streamer and a receiver restart
 * follow only when the criteria changed, or always when Play gets a start time. The streamer then
 * starts in loop, timed or timed-loop mode. The last picture frame is kept and handed to the
 * fragments receiver on each restart, and every timestamped loop frame schedules a background
 * restart at the current time.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

internal partial class LocalFrameProvider : IDisposable, IArchivePlayer, IFrameProvider
{
    #region Fields

    /// <summary>
    /// Set by Dispose and read by RestartAtCurrentTime under _lockRestart, so a time-change task
    /// that starts after disposal does nothing.
    /// </summary>
    private bool disposed;
    /// <summary>
    /// Holds the most recent picture frame, guarded by _lockLastFrame; RestartArchiveReceiver
    /// passes a copy of it when it restarts the receiver.
    /// </summary>
    private readonly ObjectKeeper<FrameRequestDataWithLink> _lastFrameWithReqIdEx;
    private readonly object _lockLastFrame = new object();
    /// <summary>
    /// Replaced wholesale by CreateReceiver; read and written only under
    /// _lockCurrentArchiveFramesReceiver, through GetCurrentReceiver.
    /// </summary>
    private FrameStreamer _currentArchiveFramesReceiver;
    private readonly object _lockCurrentArchiveFramesReceiver = new object();
    /// <summary>
    /// Serializes the stop, compare, store, restart and start sequences so a public command and a
    /// background time-change restart cannot interleave.
    /// </summary>
    private readonly object _lockRestart = new object();
    private readonly FrameSourceSwitcher _archiveFramesReceiverProperties;
    private readonly FrameReorderer _frameReorderer;
    /// <summary>
    /// Replaced on every timestamped loop frame; cancelling the old source keeps a queued
    /// time-change task from starting, but does not stop one already running.
    /// </summary>
    private CancellationTokenSource _timeChangeTokenSource = new CancellationTokenSource();

    #endregion Fields

    #region Events

    public event Action<Guid, FrameRequestDataWithLink> FrameProduced;
    public event Action<Guid, FrameRequestDataWithLink> FrameFound;
    public event Action<Guid, DateTime, DateTime, List<VideoFragment>> FragmentsFound;

    #endregion Events

    #region Properties

    public ArchiveFrameReceiverAction ReceiverAction { get; private set; }

    public Guid sourceId { get; }

    bool IArchivePlayer.IsPlaying
    {
        get { return _archiveVideoFragmentsReceiver.IsPlaying; }
    }

    bool IArchivePlayer.IsBufferingFrames
    {
        // Always false for this provider.
        get { return false; }
    }

    bool IArchivePlayer.IsFinished
    {
        get { return _archiveVideoFragmentsReceiver.IsFinished; }
    }

    #endregion Properties

    #region Constructors

    public LocalFrameProvider(IFramesReceiverFactory archiveFramesReceiverFabric, Guid srcId, User user)
    {
        sourceId = srcId;

        _lastFrameWithReqIdEx = new ObjectKeeper<FrameRequestDataWithLink>(_lockLastFrame);
        _archiveFramesReceiverProperties = new FrameSourceSwitcher();
        _frameReorderer = new FrameReorderer(_archiveFramesReceiverProperties);
        _archiveVideoFragmentsReceiver = new ArchiveVideoFragmentsReceiver(archiveFramesReceiverFabric, sourceId, user, null, false);
        _archiveVideoFragmentsReceiver.FragmentsFound += HandleFragmentsFound;
    }

    #endregion Constructors

    #region Public methods

    public void Dispose()
    {
        // A second Dispose call returns here.
        if (disposed) return;

        disposed = true;
        // Cancelled first, so a time-change restart that has not started yet never runs.
        _timeChangeTokenSource?.Cancel();
        _archiveVideoFragmentsReceiver.Dispose();

        lock (_lockRestart)
        {
            var receiver = GetCurrentReceiver();
            if (receiver != null)
            {
                // Handlers are removed before disposal so the streamer's late events no longer
                // reach this provider.
                receiver.LoopFrameRaised -= HandleLoopFrame;
                receiver.TimedFrameRaised -= HandleTimedFrame;
                receiver.Dispose();
            }
        }

        lock (_lockLastFrame)
        {
            _lastFrameWithReqIdEx.ClearObject();
        }
    }

    public void FindVideoFrame(DateTime time)
    {
        // Set before the lock, so a later Play or RequestNextFrames sees Find and passes playing
        // as true.
        ReceiverAction = ArchiveFrameReceiverAction.Find;
        var properties = new ArchiveSearchCriteria(
            true
            , 1d
            , true
            , false
            , 1
            , time
            , false
            , false
            , true
            , SearchTypes.Nearest
            , Guid.Empty);
        lock (_lockRestart)
        {
            StopThread();

            // Clears reordered frames from any earlier position before searching near the new
            // time.
            _frameReorderer.ClearStores();

            var isDifferent = _archiveFramesReceiverProperties.IsDifferentFrom(properties, true);

            _archiveFramesReceiverProperties.SetProvider(properties, true);

            // With unchanged criteria the current streamer is reused; only its loop is restarted.
            if (isDifferent) RestartArchiveReceiver();

            StartLoop(properties.IsActive, properties.FramesPerSecond);
        }
    }

    public void Play(
        bool loadSound
        , double framesPerSecond
        , bool isPlaying
        , bool isFastOrSlow
        , int sleepTime
        , DateTime? startTime = null
        , bool previewFrames = false
        , bool isArchiveLoadSoundAllowed = false
        , bool isPictureOrFound = false
        , SearchTypes searchResult = SearchTypes.Nearest)
    {
        // Read before ReceiverAction is overwritten below; true only when the previous command was
        // Find or Stop.
        var playing = ReceiverAction == ArchiveFrameReceiverAction.Find || ReceiverAction == ArchiveFrameReceiverAction.Stop;

        ReceiverAction = loadSound ? ArchiveFrameReceiverAction.Play : ArchiveFrameReceiverAction.PlayMute;
        var properties = new ArchiveSearchCriteria(
            loadSound,
            framesPerSecond,
            isPlaying,
            isFastOrSlow,
            sleepTime,
            startTime,
            previewFrames,
            isArchiveLoadSoundAllowed,
            isPictureOrFound,
            searchResult,
            Guid.Empty);

        lock (_lockRestart)
        {
            StopThread();

            bool restart;

            if (startTime.HasValue)
            {
                // An explicit start time drops buffered frames and forces a restart even if the
                // other criteria match.
                _frameReorderer.ClearStores();
                restart = true;
            }
            else
            {
                // Without a start time the receiver restarts only when IsDifferentFrom reports a
                // change with its flag set to false.
                restart = _archiveFramesReceiverProperties.IsDifferentFrom(properties, false);
            }

            _archiveFramesReceiverProperties.SetProvider(properties, true);

            if (restart) RestartArchiveReceiver();

            StartTimed(properties.IsActive, properties.FramesPerSecond, playing);
        }
    }

    /// <summary>
    /// Request the set of frames.
    /// </summary>
    public void RequestNextFrames(
        bool loadSound
        , double framesPerSecond
        , bool isPlaying
        , bool isFastOrSlow
        , int quantity
        , int sleepTime
        , SearchTypes searchResult = SearchTypes.Nearest
        , DateTime? startTime = null
        , bool previewFrames = false
        , bool isArchiveLoadSoundAllowed = false
        , bool isPictureOrFound = false)
    {
        // Same rule as in Play: reflects the action before this call, so the order of these two
        // statements matters.
        var playing = ReceiverAction == ArchiveFrameReceiverAction.Find || ReceiverAction == ArchiveFrameReceiverAction.Stop;

        ReceiverAction = loadSound
            ? ArchiveFrameReceiverAction.GetNext
            : ArchiveFrameReceiverAction.GetNextMute;

        var properties = new ArchiveSearchCriteria(
            loadSound,
            framesPerSecond,
            isPlaying,
            isFastOrSlow,
            sleepTime,
            startTime,
            previewFrames,
            isArchiveLoadSoundAllowed,
            isPictureOrFound,
            searchResult,
            Guid.Empty);
        lock (_lockRestart)
        {
            StopThread();

            // Unlike Play, a start time alone does not force a restart here; only a change
            // reported by IsDifferentFrom does.
            var restart = _archiveFramesReceiverProperties.IsDifferentFrom(properties, false);
            _archiveFramesReceiverProperties.SetProvider(properties, true);

            if (restart) RestartArchiveReceiver();

            StartTimedLoop(loadSound, framesPerSecond, playing);
        }
    }

    public void Stop()
    {
        ReceiverAction = ArchiveFrameReceiverAction.Stop;
        // Stops the streamer but keeps it and the stored criteria, so a later command can restart
        // it without a new receiver.
        StopThread();
    }

    public void FindFragments(DateTime beginTime, DateTime endTime)
    {
        _archiveVideoFragmentsReceiver.FindFragments(beginTime, endTime);
    }

    #endregion Public methods

    #region Private methods

    private void StartTimedLoop(bool loadSound, double framesPerSecond, bool playing)
    {
        // GetCurrentReceiver is dereferenced without a null check, so a streamer must already have
        // been created by RestartArchiveReceiver.
        GetCurrentReceiver().StartTimedLoop(loadSound, framesPerSecond, playing);
    }

    private void StartTimed(bool loadSound, double framesPerSecond, bool playing)
    {
        GetCurrentReceiver().StartTimed(loadSound, framesPerSecond, playing);
    }

    private void StartLoop(bool loadSound, double framesPerSecond)
    {
        GetCurrentReceiver().StartLoop(loadSound, framesPerSecond);
    }

    private void StopThread()
    {
        // Null-conditional, so stopping before any streamer exists does nothing.
        GetCurrentReceiver()?.StopThread();
    }

    /// <summary>
    /// The thread count comes from the criteria's ResultLimit; the old streamer is unhooked and
    /// disposed before its replacement is published.
    /// </summary>
    private FrameStreamer CreateReceiver(int wantedReceivedThreadCount)
    {
        var oldReceiver = GetCurrentReceiver();

        if (oldReceiver != null)
        {
            oldReceiver.LoopFrameRaised -= HandleLoopFrame;
            oldReceiver.TimedFrameRaised -= HandleTimedFrame;
            oldReceiver.Dispose();
        }

        var receiver = new FrameStreamer(wantedReceivedThreadCount, _frameReorderer);
        receiver.LoopFrameRaised += HandleLoopFrame;
        receiver.TimedFrameRaised += HandleTimedFrame;

        // Published only after its handlers are attached, so readers never see a streamer that
        // cannot deliver frames.
        lock (_lockCurrentArchiveFramesReceiver)
        {
            _currentArchiveFramesReceiver = receiver;
        }

        return receiver;
    }

    /// <summary>
    /// Returns a snapshot; the field may be replaced right after the lock is released.
    /// </summary>
    private FrameStreamer GetCurrentReceiver()
    {
        FrameStreamer receiver;

        lock (_lockCurrentArchiveFramesReceiver)
        {
            receiver = _currentArchiveFramesReceiver;
        }

        return receiver;
    }

    private void HandleLoopFrame(FrameRequestDataWithLink frame)
    {
        // Stored before the time change and the event, so a restart triggered by this frame
        // already sees it as the last frame.
        StoreLastPictureFrame(frame);
        OnFrameTimeChanged(frame.frame?.FrameWrapper?.TimeStamp);
        FrameFound?.Invoke(sourceId, frame);
    }

    private void HandleTimedFrame(FrameRequestDataWithLink frame)
    {
        StoreLastPictureFrame(frame);
        FrameProduced?.Invoke(sourceId, frame);
    }

    private void StoreLastPictureFrame(FrameRequestDataWithLink frame)
    {
        // Only picture frames with a payload replace the kept frame; other frame types leave the
        // previous one in place.
        if (frame.frame != null && frame.FrameType == FrameTypes.Picture)
        {
            _lastFrameWithReqIdEx.SetObject(frame);
        }
    }

    private void OnFrameTimeChanged(DateTime? frameTimeStamp)
    {
        // Frames without a timestamp schedule no restart.
        if (frameTimeStamp == null) return;

        _timeChangeTokenSource?.Cancel();
        _timeChangeTokenSource = new CancellationTokenSource();
        // With three loop frames in quick succession, the first two tasks are cancelled if still
        // queued, and at most the last one is sure to run.
        Task.Run(ProcessTimeChange, _timeChangeTokenSource.Token);
    }

    private void RestartAtCurrentTime()
    {
        lock (_lockRestart)
        {
            if (disposed) return;

            // The new criteria keep the stored timestamp but fix the other settings and use
            // MaxDistributorQueueSize as the queue size.
            var properties = _archiveFramesReceiverProperties.GetProvider();

            var newProperties = new ArchiveSearchCriteria(
                true,
                1d,
                true,
                true,
                ArchiveCacheSettings.MaxDistributorQueueSize,
                properties.TimeStamp,
                false,
                false,
                false,
                SearchTypes.Nearest,
                Guid.Empty);
            StopThread();

            var isDifferent = _archiveFramesReceiverProperties.IsDifferentFrom(newProperties, true);
            _archiveFramesReceiverProperties.SetProvider(newProperties, true);

            // Only the receiver is restarted; no loop or timed mode is started here.
            if (isDifferent) RestartArchiveReceiver();
        }
    }

    /// <summary>
    /// Callers hold _lockRestart. The new streamer is created before the checks below, so a throw
    /// leaves it installed without receiving.
    /// </summary>
    private void RestartArchiveReceiver()
    {
        var properties = _archiveFramesReceiverProperties.GetProvider();

        _archiveVideoFragmentsReceiver.Stop();

        var receiver = CreateReceiver(properties.ResultLimit);

        if (properties.IsLive && properties.IsExact) throw new ArgumentException("LoadSound");
        if (properties.IsLive && !properties.TimeStamp.HasValue) throw new ArgumentException("StartTime");

        // The copy is disposed once StartReceiving returns, while the kept frame stays in
        // _lastFrameWithReqIdEx.
        using (var lastFrame = _lastFrameWithReqIdEx.GetObjectCopy())
        {
            _archiveVideoFragmentsReceiver.StartReceiving(properties, receiver, lastFrame);
        }
    }

    private void HandleFragmentsFound(Guid srcId, DateTime beginTime, DateTime endTime, List<VideoFragment> fragments)
    {
        // Forwards the fragments receiver's results with its own source id and time range
        // unchanged.
        FragmentsFound?.Invoke(srcId, beginTime, endTime, fragments);
    }

    private void ProcessTimeChange()
    {
        // Runs on a thread-pool task and takes _lockRestart, so it waits for any command in
        // progress to finish.
        RestartAtCurrentTime();
    }

    #endregion Private methods
}
