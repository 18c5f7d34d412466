/// <summary>
/// Decides, frame by frame, whether a channel's video and sound go into the archive, and records
/// channel events. Each ProcessQueues call drains the current video queue, the sound queue and the
/// event queue. For each frame it weighs the timestamp against the last detection and no-motion
/// times, the pre-record and post-record windows, the archive mode and the schedules. A frame is
/// then written, parked in a dependent-frame chain, held for a later call, or dropped. Video frames
/// pass through chain replay and H.264/HEVC B-frame detection before SaveFrame offers them to every
/// writer stream. StartRecording and StopRecording run under a lock and add per-initiator one-off
/// tasks to the channel's schedule pool.
/// </summary>
internal class ChannelArchiveRecorder : IRecordingController {
    /// <summary>
    /// The frame taken from the queue but not yet handled. It is kept across ProcessQueues calls,
    /// so a frame that has to wait is retried on the next call rather than lost.
    /// </summary>
    private Gardalor.RealTimeFrameProviding.FrameRef _archiveVideoFrame;
    /// <summary>
    /// Reset whenever a video frame is present and raised once at the end of each
    /// ProcessVideoFrames call. It therefore counts calls since frames stopped arriving.
    /// </summary>
    private int _idleCycles;
    /// <summary>
    /// Video frames since the last key frame that were not written when they arrived. They are
    /// replayed in order ahead of the next dependent frame that does get saved.
    /// </summary>
    private readonly Gardalor.DependentFrameQueue _dependentFrames;
    /// <summary>
    /// Together with _streamHasBFrames, reset on each H.264/HEVC key frame. Both are settled once
    /// four frames of the group have been buffered.
    /// </summary>
    private bool _bFramesDetectionDone;
    private bool _streamHasBFrames;
    /// <summary>
    /// Holds copies of a group's first frames until there are enough to tell whether the stream
    /// uses B-frames.
    /// </summary>
    private readonly Gardalor.DependentFrameQueue _bFramesDetectionQueue;
    private readonly ThrottledLogger _frameAnalysedLogger;
    private readonly ExternalSyncHelper _externalArchiveSyncsAdapter;
    private readonly IEventArchiveWriter _archiveWriter;
    private readonly string _camDescr;
    /// <summary>
    /// Consulted only while IsStopRequested is set, so that saving is rate-limited.
    /// </summary>
    private readonly RateLimiter _recordRateLimiter;
    public readonly Gardalor.SoundQueue SoundFrameQueue;
    public readonly Gardalor.DataQueue<Gardalor.RealTimeFrameProviding.CoreEvent> EventQueue;
    /// <summary>
    /// Set from motion and sound-alert events. It anchors the post-record window in ShouldRecord
    /// and the 15-second test in ShouldDiscard.
    /// </summary>
    private System.DateTime _lastDetectionTime;
    private Gardalor.RealTimeFrameProviding.FrameRef _archiveSoundFrame;
    private readonly IEquatableItem _defaultArchive;
    /// <summary>
    /// The archive captured at construction. Writes stop while the writer's current archive still
    /// equals it.
    /// </summary>
    private readonly IEquatableItem _archive;
    /// <summary>
    /// Timestamp of the last video frame any writer stream accepted. SwitchQueues uses it to trim
    /// the old queue.
    /// </summary>
    private System.DateTime _lastSavedVideoTime;
    private readonly System.Collections.Generic.IReadOnlyList<IFrameWriterQueue> _framesWriterStreams;
    private readonly ArchiveSettings _settings;
    private bool _archiveRecordingActive;
    private readonly ChannelEventForwarder _eventGenerator;
    private readonly IRecordingScheduler _scheduler;
    /// <summary>
    /// Serialises StartRecording and StopRecording.
    /// </summary>
    private readonly object _syncRoot;
    private Gardalor.Schedule.SchedulePool _channelsSchedulePool;
    private readonly IArchiveQueueController _queueController;
    /// <summary>
    /// Set when a video write is blocked and cleared by the next key frame. Dependent frames in
    /// between are dropped, because they cannot be decoded without the missing reference.
    /// </summary>
    private bool _skipDependentFrames;
    private System.DateTime _lastNoMotionTime;
    /// <summary>
    /// Volatile because StopRecording writes it under a lock while ShouldRecord reads it without
    /// one.
    /// </summary>
    private volatile bool _externalRecordingRequested;
    private readonly System.Guid _channelId;
    /// <summary>
    /// Tick shared by video, sound and event writes, so one archive check per interval serves all
    /// three. _writeBlocked caches the result between checks.
    /// </summary>
    private int _archiveCheckTick;
    private bool _writeBlocked;
    /// <summary>
    /// One auto-disable task per initiator, guarded by locking the dictionary itself inside
    /// _syncRoot.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<Gardalor.RecordInitiatorTypes, Gardalor.Schedule.ScheduledTask> _recordInitiators;
    /// <summary>
    /// Once an initiator's rate-limit task is added it is reused, and later calls only push its
    /// start time further out.
    /// </summary>
    private readonly System.Collections.Concurrent.ConcurrentDictionary<Gardalor.RecordInitiatorTypes, Gardalor.Schedule.ScheduledTask> _setRecTempStateInitiators;
    private readonly Gardalor.DataQueue<FrameRegions> _channelItemQueue;
    private readonly ArchiveQueueSelector _frameRouter;
    private readonly ChannelCounter _performanceCounter;
    public ChannelArchiveRecorder(ThrottledLogger frameAnalysedLogger, IEventArchiveWriter archiveWriter, string camDescr, System.Collections.Generic.IReadOnlyList<IFrameWriterQueue> framesWriterStreams, ChannelEventForwarder eventGenerator, ChannelAnalyser analyser, Gardalor.Config.SecChannel secChannel, ExternalSyncHelper externalArchiveSyncsAdapter, Gardalor.ConfigProviding.IReplicationArchiveProvider replicationArchiveProvider, Gardalor.Config.IChannelsConfigReader channelsConfigReader, Gardalor.Config.IMultiServerConfigReader multiServerConfigReader, ChannelCounter channelAnalyserPerfomanceCounter) {
        _dependentFrames = new Gardalor.DependentFrameQueue(512, 5000, false);
        _bFramesDetectionQueue = new Gardalor.DependentFrameQueue(512, 5000, false);
        SoundFrameQueue = new Gardalor.SoundQueue(512, 64, false);
        EventQueue = new Gardalor.DataQueue<Gardalor.RealTimeFrameProviding.CoreEvent>(256, false, false);
        _lastDetectionTime = DateTimeExtensions2.MinSafeDate;
        _defaultArchive = new HitMissCounter(3000, 300);
        _syncRoot = new object();
        _lastNoMotionTime = DateTimeExtensions2.MinSafeDate;
        _recordInitiators = new System.Collections.Generic.Dictionary<Gardalor.RecordInitiatorTypes, Gardalor.Schedule.ScheduledTask>();
        _setRecTempStateInitiators = new System.Collections.Concurrent.ConcurrentDictionary<Gardalor.RecordInitiatorTypes, Gardalor.Schedule.ScheduledTask>();
        _channelItemQueue = new Gardalor.DataQueue<FrameRegions>(64, false, false);
        _frameAnalysedLogger = frameAnalysedLogger;
        _archiveWriter = archiveWriter;
        _camDescr = camDescr;
        _settings = analyser.Parameters;
        _framesWriterStreams = framesWriterStreams;
        _eventGenerator = eventGenerator;
        _scheduler = analyser;
        _externalArchiveSyncsAdapter = externalArchiveSyncsAdapter;
        CreateSchedulePool(secChannel);
        _channelId = secChannel.Id;
        _performanceCounter = channelAnalyserPerfomanceCounter;
        // A missing writer switches archiving off in the shared settings, so ProcessQueues skips
        // video and sound. SaveFrame and SaveEvent also return early in that case.
        if (archiveWriter == null) {
            _settings.IsArchiveEnabled = false;
        }
        // The limiter window is SilenceThresholdSeconds when archiving or compression is on,
        // otherwise 5 seconds.
        if (_settings.IsArchiveEnabled || _settings.IsCompressionEnabled) {
            _recordRateLimiter = new RateLimiter(_settings.SilenceThresholdSeconds);
        } else {
            _recordRateLimiter = new RateLimiter(5d);
        }
        _archive = archiveWriter == null ? _defaultArchive : archiveWriter.Archive;
        // One eighth of the archive capacity, using integer division and raised to at least 1. For
        // example, capacity 100 gives 12 and capacity 7 gives 0, which becomes 1.
        int syncQueueSize = System.Math.Max(1, _archive.Capacity / 8);
        _externalArchiveSyncsAdapter.TryInitializeSynchronizers(_archiveWriter, syncQueueSize, replicationArchiveProvider, channelsConfigReader, multiServerConfigReader);
        // ChangeStreamController needs _channelsSchedulePool, so CreateSchedulePool must run
        // before this point. The null controller is used when settings are not normalized or the
        // archive already reads the Main stream.
        if (!_settings.IsNormalized || secChannel.ArchiveStreamType == Gardalor.StreamTypes.Main) {
            _queueController = new NullChangeStreamController();
        } else {
            _queueController = new ChangeStreamController(_channelsSchedulePool);
        }
        // With alternative streams off, the router reads Main whatever ArchiveStreamType says.
        Gardalor.StreamTypes streamType = !secChannel.UseAlternativeStreams ? Gardalor.StreamTypes.Main : secChannel.ArchiveStreamType;
        _frameRouter = new ArchiveQueueSelector(streamType, _queueController);
        // Every queue switch in the router runs SwitchQueues, which moves older buffered frames
        // into the archive first.
        _frameRouter.ArchiveQueueChanged += new System.EventHandler<QueueChangedEventArgs>(OnArchiveQueueChanged);
    }
    /// <summary>
    /// The setter fires no event. Code in this class that changes the flag fires
    /// ArchiveRecChangedEvent itself.
    /// </summary>
    public bool ArchiveRecordingActive {
        get { return _archiveRecordingActive; }
        set { _archiveRecordingActive = value; }
    }
    public bool ExternalRecordingRequested {
        get { return _externalRecordingRequested; }
        set { _externalRecordingRequested = value; }
    }
    public IArchiveVideoSource FrameRouter {
        get { return _frameRouter; }
    }
    public Gardalor.DataQueue<FrameRegions> ChannelItemQueue {
        get { return _channelItemQueue; }
    }
    public void SetLastDetectionTime(System.DateTime time) {
        _lastDetectionTime = time;
    }
    public void SetLastNoMotionTime(System.DateTime time) {
        _lastNoMotionTime = time;
    }
    /// <summary>
    /// The pool is named after the channel, and the two log messages carry the channel name and id.
    /// </summary>
    private void CreateSchedulePool(Gardalor.Config.SecChannel channel) {
        string loadTasksMessage = string.Format("Load all tasks in channel. Channel: {0}, id = {1}", (object) channel.Name, (object) channel.Id);
        string loadLastRanMessage = string.Format("Load list of last ran tasks. Channel: {0}, id = {1}", (object) channel.Name, (object) channel.Id);
        string poolName = "Schedule_" + channel.Name;
        _channelsSchedulePool = new Gardalor.Schedule.SchedulePool(channel.Id, channel.SheduledTasksList, poolName, loadTasksMessage, loadLastRanMessage);
    }
    /// <summary>
    /// Sound needs both archiving and the trigger setting. Events depend only on IsHighPassEnabled,
    /// so detection times keep updating even with archiving off.
    /// </summary>
    public void ProcessQueues() {
        if (_settings.IsArchiveEnabled) {
            ProcessVideoFrames();
            if (_settings.IsTriggerActive) {
                ProcessSoundFrames();
            }
        }
        if (_settings.IsHighPassEnabled) {
            ProcessEvents();
        }
    }
    public void StartScheduledTasks() {
        _channelsSchedulePool.StartTasksFromPoolIfNeed();
    }
    public void TerminateSchedule() {
        _channelsSchedulePool.Terminate();
    }
    /// <summary>
    /// Loops until the queue is empty or a frame must wait. A break leaves the frame in
    /// _archiveVideoFrame for the next call, and a handled frame is replaced by the next dequeued
    /// one.
    /// </summary>
    private void ProcessVideoFrames() {
        Gardalor.DependentFrameQueue queue = _frameRouter.GetCurrentQueue();
        do {
            if (_archiveVideoFrame != null) {
                _idleCycles = 0;
                Gardalor.RealTimeFrameProviding.RawFrameWrapper frameWrapper = _archiveVideoFrame.FrameWrapper;
                System.DateTime timeStamp = frameWrapper.TimeStamp;
                // Every frame reaching this point is announced to the external sync and counted,
                // whether or not it is later saved.
                _externalArchiveSyncsAdapter.TryNotifyAboutRealtimeVideoFrame(frameWrapper);
                _frameAnalysedLogger.LogInfoThrottled("FrameSaved", string.Format("srcId={0}, frameType={1}, encFormat={2}, camDescr={3}", new object[] { _archiveVideoFrame.SrcId, frameWrapper.FrameType, frameWrapper.EncodingFormat, _camDescr }), false);
                _performanceCounter?.IncrementSecond();
                if (ShouldRecord(timeStamp)) {
                    // Frames newer than now minus PreRecordSeconds wait. For example, with 5
                    // seconds, a 2-second-old frame is retried until it is 5 seconds old.
                    if (IsWithinPreRecord(timeStamp)) {
                        break;
                    }
                    // Frames the limiter refuses are parked rather than disposed, so a later saved
                    // dependent frame can bring its references with it.
                    if (CanSaveFrame(timeStamp)) {
                        SaveVideoFrameWithDependsToArchive(_archiveVideoFrame);
                    } else {
                        SendVideoFrameToDependentQueue(_archiveVideoFrame);
                    }
                    _archiveVideoFrame = queue.Dequeue();
                } else {
                    // A frame outside the recording window that is not yet discardable waits. A
                    // discardable one clears the active flag and is parked as a possible
                    // reference, not disposed.
                    if (!ShouldDiscard(timeStamp)) {
                        break;
                    }
                    if (_archiveRecordingActive) {
                        _archiveRecordingActive = false;
                        _eventGenerator.FireNewChannelEvent(new Gardalor.RealTimeFrameProviding.ArchiveRecChangedEvent(_archiveRecordingActive));
                    }
                    SendVideoFrameToDependentQueue(_archiveVideoFrame);
                    _archiveVideoFrame = queue.Dequeue();
                }
            } else {
                _archiveVideoFrame = queue.Dequeue();
            }
        } while (_archiveVideoFrame != null);
        // Only after more than 400 calls since the last frame, because 100 × 401 exceeds 40000
        // while 100 × 400 does not, is the active flag switched off.
        _idleCycles++;
        if (100 * _idleCycles > 40000) {
            _idleCycles = 0;
            if (_archiveRecordingActive) {
                _archiveRecordingActive = false;
                _eventGenerator.FireNewChannelEvent(new Gardalor.RealTimeFrameProviding.ArchiveRecChangedEvent(_archiveRecordingActive));
            }
        }
    }
    /// <summary>
    /// Does nothing unless recording is active. Otherwise it trims the old queue, uses the earliest
    /// remaining frame time as a cut-off, and writes everything older from the pending slot, the
    /// dependent chain and the new queue. It then flushes the B-frame buffer.
    /// </summary>
    private void SwitchQueues(Gardalor.DependentFrameQueue oldQueue, Gardalor.DependentFrameQueue newQueue) {
        if (!ArchiveRecordingActive) {
            return;
        }

        // Holds for frames later than 20 ms before the last saved video time. For example, a last
        // save at 10:00:00.100 gives a threshold of 10:00:00.080.
        System.Func<Gardalor.RealTimeFrameProviding.FrameRef, bool> isRecent = (System.Func<Gardalor.RealTimeFrameProviding.FrameRef, bool>) ((fr) => fr.FrameWrapper.TimeStamp > _lastSavedVideoTime.AddMilliseconds(-20d));
        oldQueue.Shrink(isRecent);
        // If the trimmed old queue is empty there is no cut-off, and the pending frame and all
        // buffers are left untouched.
        Gardalor.RealTimeFrameProviding.FrameRef first = oldQueue.Peek();
        if (first != null) {
            System.DateTime firstTime = first.FrameWrapper.TimeStamp;
            Gardalor.RealTimeFrameProviding.FrameRef pending = _archiveVideoFrame;
            if (pending != null && pending.FrameWrapper.TimeStamp < firstTime)
                SaveVideoFrameWithDependsToArchive(pending);
            else if (pending != null)
                pending.Dispose();
            // The pending frame is cleared whether or not it was saved; a frame at or after the
            // cut-off is disposed, so the archive stays in time order.
            _archiveVideoFrame = null;
            // The dependent chain is written before the new queue, so frames enter the archive in
            // queue order.
            SaveFramesBefore(_dependentFrames, firstTime);
            SaveFramesBefore(newQueue, firstTime);
            // Drains the detection buffer without waiting for four frames, tagging each with
            // _streamHasBFrames as it stands at this moment.
            while (_bFramesDetectionQueue.Count > 0) {
                using (Gardalor.RealTimeFrameProviding.FrameRef frameRef = _bFramesDetectionQueue.Dequeue()) {
                    Gardalor.RealTimeFrameProviding.RawFrameWrapper wrapper = frameRef.FrameWrapper;
                    wrapper.IsSourceStreamHasBFrames = _streamHasBFrames;
                    SaveFrame(wrapper);
                }
            }
        }
    }

    /// <summary>
    /// Applies only when a stop is requested or settings are normalized. Timestamps are compared
    /// with UtcNow, so they are treated as UTC.
    /// </summary>
    private bool IsWithinPreRecord(System.DateTime time) {
        if (!(_settings.IsStopRequested ? true : _settings.IsNormalized))
            return false;
        return time > System.DateTime.UtcNow.AddSeconds(-_settings.PreRecordSeconds);
    }

    /// <summary>
    /// True when decimation is on and ProcessingLoad is above 300. For example, 301 × 100 = 30100,
    /// which exceeds 30000.
    /// </summary>
    private bool IsOverloaded() {
        return _settings.IsDecimationEnabled && 100 * _scheduler.ProcessingLoad > 30000;
    }
    /// <summary>
    /// Takes ownership of the frame and disposes it in every case. A key frame discards the parked
    /// chain. A dependent frame first replays the chain in order, and if one of those writes fails,
    /// the frame itself is not written.
    /// </summary>
    private void SaveVideoFrameWithDependsToArchive(Gardalor.RealTimeFrameProviding.FrameRef archiveVideoFrame) {
        try {
            if (!Gardalor.RealTimeFrameProviding.RawFramesExtensions.IsDependentFrame(archiveVideoFrame.FrameWrapper)) {
                _dependentFrames.Clear();
            } else {
                while (true) {
                    using (Gardalor.RealTimeFrameProviding.FrameRef dependentFrame = _dependentFrames.Dequeue()) {
                        if (dependentFrame == null)
                            break;
                        if (!SaveVideoFrameWithBFramesDetection(dependentFrame))
                            return;
                    }
                }
            }
            SaveVideoFrameWithBFramesDetection(archiveVideoFrame);
        } finally {
            archiveVideoFrame.Dispose();
        }
    }

    /// <summary>
    /// Frames that are neither H.264 nor HEVC are written directly. Otherwise the first four frames
    /// after a key frame are buffered, scanned for any B-frame, tagged and written in order. Until
    /// then it returns true without writing; for example, I P B P sets the flag.
    /// </summary>
    private bool SaveVideoFrameWithBFramesDetection(Gardalor.RealTimeFrameProviding.FrameRef archiveVideoFrame) {
        if (!Gardalor.RealTimeFrameProviding.RawFramesExtensions.IsH264(archiveVideoFrame.FrameWrapper) && !Gardalor.RealTimeFrameProviding.RawFramesExtensions.IsHevc(archiveVideoFrame.FrameWrapper))
            return SaveFrame(archiveVideoFrame.FrameWrapper);
        if (!Gardalor.RealTimeFrameProviding.RawFramesExtensions.IsDependentFrame(archiveVideoFrame.FrameWrapper)) {
            _bFramesDetectionDone = false;
            _streamHasBFrames = false;
        }
        if (_bFramesDetectionDone) {
            archiveVideoFrame.FrameWrapper.IsSourceStreamHasBFrames = _streamHasBFrames;
            return SaveFrame(archiveVideoFrame.FrameWrapper);
        }
        // A copy is buffered because the caller disposes the original once this method returns.
        _bFramesDetectionQueue.Enqueue(archiveVideoFrame.GetCopy());
        if (_bFramesDetectionQueue.Count < 4)
            return true;
        _streamHasBFrames = _bFramesDetectionQueue.PositiveConditionCount((System.Func<Gardalor.RealTimeFrameProviding.FrameRef, bool>) ((frameRef) => Gardalor.RealTimeFrameProviding.RawFramesExtensions.IsBFrame(frameRef.FrameWrapper))) > 0;
        _bFramesDetectionDone = true;
        while (true) {
            using (Gardalor.RealTimeFrameProviding.FrameRef frameRef = _bFramesDetectionQueue.Dequeue()) {
                if (frameRef == null)
                    break;
                Gardalor.RealTimeFrameProviding.RawFrameWrapper wrapper = frameRef.FrameWrapper;
                wrapper.IsSourceStreamHasBFrames = _streamHasBFrames;
                // Stops at the first refused write and leaves the remaining frames buffered, with
                // detection already marked done.
                if (!SaveFrame(wrapper))
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Takes ownership without disposing. A key frame starts a new chain, so the queue only holds
    /// frames from the current group.
    /// </summary>
    private void SendVideoFrameToDependentQueue(Gardalor.RealTimeFrameProviding.FrameRef archiveVideoFrame) {
        if (!Gardalor.RealTimeFrameProviding.RawFramesExtensions.IsDependentFrame(archiveVideoFrame.FrameWrapper))
            _dependentFrames.Clear();
        _dependentFrames.Enqueue(archiveVideoFrame);
    }

    /// <summary>
    /// Recording is on in AlwaysOn mode, on external request, on an Always schedule, on overload in
    /// MDandManual mode, or by detection.
    /// </summary>
    private bool ShouldRecord(System.DateTime time) {
        bool motionMode = _settings.ArchiveMode == Gardalor.Config.ChannelArchiveModes.MDandManual || _scheduler.IsRecordingScheduled(time, Gardalor.Config.SelectedStatus.ByDetection);
        // False only when logging is enabled, a stop is requested, and both auto-start and
        // override are off.
        bool canExtend = !_settings.IsLoggingEnabled || !_settings.IsStopRequested || _settings.IsAutoStartEnabled || _settings.IsOverrideEnabled;
        bool withinPostRecord = time <= _lastDetectionTime.AddSeconds(_settings.PostRecordSeconds);
        bool withinDetection = _settings.IsStopRequested && time <= _lastDetectionTime;
        // Operator precedence makes this motionMode && ((canExtend & withinPostRecord) |
        // withinDetection). For example, with PostRecordSeconds 10 and a detection at 12:00:00, a
        // frame at 12:00:08 counts as recorded.
        bool byDetection = motionMode && canExtend & withinPostRecord | withinDetection;
        bool alwaysOn = _settings.ArchiveMode == Gardalor.Config.ChannelArchiveModes.AlwaysOn;
        bool overloaded = _settings.ArchiveMode == Gardalor.Config.ChannelArchiveModes.MDandManual && IsOverloaded();
        return (alwaysOn || _externalRecordingRequested || _scheduler.IsRecordingScheduled(time, Gardalor.Config.SelectedStatus.Always)) | byDetection | overloaded;
    }
    /// <summary>
    /// Times at or before MinSafeDate are rejected. Without a stop request every frame passes. With
    /// one, a frame stamped exactly at the last detection passes if CanAccept holds; otherwise
    /// TryAccept decides.
    /// </summary>
    private bool CanSaveFrame(System.DateTime time) {
        if (time <= DateTimeExtensions2.MinSafeDate)
            return false;
        if (!_settings.IsStopRequested)
            return true;
        if (time == _lastDetectionTime && _recordRateLimiter.CanAccept(time))
            return true;
        return _recordRateLimiter.TryAccept(time);
    }

    /// <summary>
    /// Each of the four cases requires the frame to be older than now minus PreRecordSeconds, so
    /// frames inside the pre-record window are never discarded here.
    /// </summary>
    private bool ShouldDiscard(System.DateTime time) {
        if (time < _lastNoMotionTime.AddSeconds(-_settings.PreRecordSeconds) && time < System.DateTime.UtcNow.AddSeconds(-_settings.PreRecordSeconds))
            return true;
        if (_lastNoMotionTime > _lastDetectionTime && time < System.DateTime.UtcNow.AddSeconds(-_settings.PreRecordSeconds))
            return true;
        // Applies when the last detection is more than 15 seconds before now.
        if (time < System.DateTime.UtcNow.AddSeconds(-_settings.PreRecordSeconds) && _lastDetectionTime < System.DateTime.UtcNow.AddSeconds(-15d))
            return true;
        return _settings.ArchiveMode == Gardalor.Config.ChannelArchiveModes.OnlyManual && (time < System.DateTime.UtcNow.AddSeconds(-_settings.PreRecordSeconds));
    }
    /// <summary>
    /// An overloaded queue is emptied completely first. After that, sound follows the same record,
    /// wait or discard decisions as video, but with no rate limiter and no parking: each frame is
    /// written or disposed straight away.
    /// </summary>
    private void ProcessSoundFrames() {
        if (SoundFrameQueue.Overload) {
            SoundFrameQueue.Clear();
            SoundFrameQueue.ClearOverloadFlag();
        }
        do {
            if (_archiveSoundFrame != null) {
                System.DateTime timeStamp = _archiveSoundFrame.FrameWrapper.TimeStamp;
                if (ShouldRecord(timeStamp)) {
                    if (IsWithinPreRecord(timeStamp)) {
                        break;
                    }
                    // A refused write is not retried; the frame is disposed either way.
                    SaveFrame(_archiveSoundFrame.FrameWrapper);
                    _archiveSoundFrame.Dispose();
                    _archiveSoundFrame = SoundFrameQueue.Dequeue();
                } else {
                    if (!ShouldDiscard(timeStamp)) {
                        break;
                    }
                    if (_archiveRecordingActive) {
                        _archiveRecordingActive = false;
                        _eventGenerator.FireNewChannelEvent(new Gardalor.RealTimeFrameProviding.ArchiveRecChangedEvent(_archiveRecordingActive));
                    }
                    _archiveSoundFrame.Dispose();
                    _archiveSoundFrame = SoundFrameQueue.Dequeue();
                }
            } else {
                _archiveSoundFrame = SoundFrameQueue.Dequeue();
            }
        } while (_archiveSoundFrame != null);
    }
    /// <summary>
    /// Returns true only if at least one writer stream accepted the frame. It returns false with no
    /// writer, or when a video dependent frame arrives while a stop is requested.
    /// </summary>
    private bool SaveFrame(Gardalor.RealTimeFrameProviding.RawFrameWrapper rawFrameWrapper) {
        if (_archiveWriter == null) {
            return false;
        }
        if (Gardalor.RealTimeFrameProviding.RawFramesExtensions.IsVideoFrame(rawFrameWrapper)) {
            if (Gardalor.RealTimeFrameProviding.RawFramesExtensions.IsDependentFrame(rawFrameWrapper) && _settings.IsStopRequested) {
                return false;
            }
            bool isKeyFrame = !Gardalor.RealTimeFrameProviding.RawFramesExtensions.IsDependentFrame(rawFrameWrapper);
            if (isKeyFrame) {
                _skipDependentFrames = false;
            }
            if (isKeyFrame || !_skipDependentFrames) {
                // Writing is treated as blocked while the writer's current archive still equals
                // the one captured at construction.
                if (DateTimeExtensions2.ResetTickIfExpired(ref _archiveCheckTick, 1000d)) {
                    _writeBlocked = _archiveWriter.GetArchive().IsEqualTo(_archive);
                }
                // When blocked, it flags the overflow and counts it, and the rest of the group is
                // skipped until a key frame arrives.
                if (_writeBlocked) {
                    ChannelAnalyser.ArchiveOverflowDetected = true;
                    _skipDependentFrames = true;
                    System.Threading.Interlocked.Increment(ref ChannelAnalyser.ReinitCounter);
                } else {
                    bool written = false;
                    // The frame is offered to every stream, not just the first that accepts it.
                    foreach (IFrameWriterQueue stream in _framesWriterStreams) {
                        if (stream.TryWriteAsync(rawFrameWrapper)) {
                            _lastSavedVideoTime = rawFrameWrapper.TimeStamp;
                            // The flag turns on only when CheckThrottle reports a recent check.
                            if (!_archiveRecordingActive && CheckThrottle.IsRecentlyChecked()) {
                                _archiveRecordingActive = true;
                                _eventGenerator.FireNewChannelEvent(new Gardalor.RealTimeFrameProviding.ArchiveRecChangedEvent(_archiveRecordingActive));
                            }
                            System.Threading.Interlocked.Increment(ref ChannelAnalyser.InstanceCounter);
                            written = true;
                        }
                    }
                    if (written) {
                        return true;
                    }
                }
            } else {
                // A dependent frame skipped after a blocked write is counted the same way as a
                // blocked one.
                System.Threading.Interlocked.Increment(ref ChannelAnalyser.ReinitCounter);
            }
        } else if (Gardalor.RealTimeFrameProviding.RawFramesExtensions.IsSoundFrame(rawFrameWrapper)) {
            if (DateTimeExtensions2.ResetTickIfExpired(ref _archiveCheckTick, 1000d)) {
                _writeBlocked = _archiveWriter.GetArchive().IsEqualTo(_archive);
            }
            if (_writeBlocked) {
                ChannelAnalyser.ArchiveOverflowDetected = true;
                System.Threading.Interlocked.Increment(ref ChannelAnalyser.ReinitCounter);
            } else {
                bool written = false;
                foreach (IFrameWriterQueue stream in _framesWriterStreams) {
                    if (stream.TryWriteAsync(rawFrameWrapper)) {
                        if (!_archiveRecordingActive && CheckThrottle.IsRecentlyChecked()) {
                            _archiveRecordingActive = true;
                            _eventGenerator.FireNewChannelEvent(new Gardalor.RealTimeFrameProviding.ArchiveRecChangedEvent(_archiveRecordingActive));
                        }
                        System.Threading.Interlocked.Increment(ref ChannelAnalyser.InstanceCounter);
                        written = true;
                    }
                }
                if (written) {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Skips the write when there is no writer or when the cached block check says the archive is
    /// unchanged.
    /// </summary>
    public void SaveEvent(Gardalor.RealTimeFrameProviding.CoreEvent coreEvent) {
        if (_archiveWriter == null) {
            return;
        }
        if (DateTimeExtensions2.ResetTickIfExpired(ref _archiveCheckTick, 1000d)) {
            _writeBlocked = _archiveWriter.GetArchive().IsEqualTo(_archive);
        }
        if (_writeBlocked) {
            ChannelAnalyser.ArchiveOverflowDetected = true;
            System.Threading.Interlocked.Increment(ref ChannelAnalyser.ReinitCounter);
            return;
        }
        _archiveWriter.WriteEventAsync(coreEvent);
        System.Threading.Interlocked.Increment(ref ChannelAnalyser.InstanceCounter);
    }
    /// <summary>
    /// Updates detection or no-motion times from each event before deciding whether to store it. A
    /// lost data connection clears the active flag only if it was set.
    /// </summary>
    private void ProcessEvents() {
        while (EventQueue.HasData) {
            Gardalor.RealTimeFrameProviding.CoreEvent coreEvent = EventQueue.Dequeue();
            if ((object)coreEvent.RawEvent is Gardalor.RealTimeFrameProviding.MotionDetectionEvent)
                SetLastDetectionTime(((object) coreEvent.RawEvent as Gardalor.RealTimeFrameProviding.MotionDetectionEvent).EventTime);
            else if ((object)coreEvent.RawEvent is Gardalor.RealTimeFrameProviding.SoundDetectorAlertEvent)
                SetLastDetectionTime(((object) coreEvent.RawEvent as Gardalor.RealTimeFrameProviding.SoundDetectorAlertEvent).EventTime);
            else if ((object)coreEvent.RawEvent is Gardalor.RealTimeFrameProviding.NoMotionDetectionEvent)
                SetLastNoMotionTime(((object) coreEvent.RawEvent as Gardalor.RealTimeFrameProviding.NoMotionDetectionEvent).EventTime);
            else if ((object)coreEvent.RawEvent is Gardalor.RealTimeFrameProviding.DeviceNoDataConnectionEvent && ArchiveRecordingActive) {
                ArchiveRecordingActive = false;
                _eventGenerator.FireNewChannelEvent(new Gardalor.RealTimeFrameProviding.ArchiveRecChangedEvent(ArchiveRecordingActive));
            }
            Gardalor.RealTimeFrameProviding.EventDescription description;
            // An event is stored only if its runtime type's GUID has a registered description
            // whose save mode is not None.
            if (ApplicationHost.PluginHost.EventDescriptions.TryGetValue(((object) coreEvent.RawEvent).GetType().GUID, out description) && description.SaveMode != Gardalor.RealTimeFrameProviding.EventSaveMode.None)
                SaveEvent(coreEvent);
        }
    }
    void IRecordingController.SetBufferDepth(int depth) {
        _queueController.SetQueueLimit(depth);
    }
    void IRecordingController.Flush() {
        _queueController.Flush();
    }
    /// <summary>
    /// IsStopRequested takes the value of enable. When enable is false, a one-off task for the
    /// initiator runs EnableLimitArchiveRecordRateAction after durationMs. An existing task is only
    /// moved later: with 30000 ms requested, a task due in 10 s moves to 30 s, while one due in 60
    /// s stays.
    /// </summary>
    void IRecordingController.StartRecording(Gardalor.RecordInitiatorTypes initiator, bool enable, int durationMs) {
        lock (_syncRoot) {
            _settings.IsStopRequested = enable;
            if (enable)
                return;
            Gardalor.Schedule.ScheduledTask task;
            if (!_setRecTempStateInitiators.TryGetValue(initiator, out task)) {
                System.DateTime utcNow = System.DateTime.UtcNow;
                task = new Gardalor.Schedule.ScheduledOnceOnlyTask(utcNow.AddMilliseconds(durationMs)) {RunEvenAfterTime = true, TaskName = "Switch on enable limit archive record"};
                Gardalor.Action_.EnableLimitArchiveRecordRateAction action = new Gardalor.Action_.EnableLimitArchiveRecordRateAction();
                task.Actions.Add(action);
                _setRecTempStateInitiators.TryAdd(initiator, task);
                _channelsSchedulePool.AddTask(task);
                return;
            }
            System.DateTime localNow = System.DateTime.Now;
            System.DateTime startTime = localNow.AddMilliseconds(durationMs);
            if (startTime > task.LocalStartDateTime)
                task.LocalStartDateTime = startTime;
            _channelsSchedulePool.AddTaskIfNeeded(task);
        }
    }
    void IRecordingController.StopRecording(Gardalor.RecordInitiatorTypes initiator, bool enable, int durationMs) {
        StopRecording(initiator, enable, durationMs, true);
    }
    /// <summary>
    /// Ignored while archiving is off. ExternalRecordingRequested follows the latest enable value
    /// regardless of how many initiators are registered.
    /// </summary>
    public void StopRecording(Gardalor.RecordInitiatorTypes initiator, bool enable, int durationMs, bool updateState) {
        lock (_syncRoot) {
            if (!_settings.IsArchiveEnabled)
                return;
            bool alwaysOn = _settings.ArchiveMode == Gardalor.Config.ChannelArchiveModes.AlwaysOn;
            ExternalRecordingRequested = enable;
            if (enable) {
                // In AlwaysOn mode no auto-disable task is kept, because recording never depends
                // on it.
                if (!alwaysOn)
                    lock (_recordInitiators) {
                        Gardalor.Schedule.ScheduledOnceOnlyTask newTask;
                        if (!_recordInitiators.ContainsKey(initiator)) {
                            System.DateTime now = System.DateTime.UtcNow;
                            // The DisableRecAction fires after durationMs and passes this
                            // initiator back. An existing task's start is only moved later, as in
                            // StartRecording.
                            newTask = new Gardalor.Schedule.ScheduledOnceOnlyTask(now.AddMilliseconds(durationMs)) {RunEvenAfterTime = true, TaskName = Localization.Strings.UnifiedLog.EventDescriptions.AutomaticDisableRecordTaskName};
                            Gardalor.Action_.DisableRecAction action = new Gardalor.Action_.DisableRecAction(initiator);
                            newTask.Actions.Add(action);
                            _recordInitiators.Add(initiator, newTask);
                            _channelsSchedulePool.AddTask(newTask);
                        } else {
                            System.DateTime now = System.DateTime.Now;
                            System.DateTime startTime = now.AddMilliseconds(durationMs);
                            Gardalor.Schedule.ScheduledTask existingTask = _recordInitiators[initiator];
                            if (startTime > existingTask.LocalStartDateTime)
                                existingTask.LocalStartDateTime = startTime;
                            _channelsSchedulePool.AddTaskIfNeeded(existingTask);
                        }
                    }
                // Taken from CheckThrottle, and the event fires even if the value did not change.
                ArchiveRecordingActive = CheckThrottle.IsRecentlyChecked();
                if (updateState)
                    UpdateRecordInitiatorsState();
                _eventGenerator.FireNewChannelEvent(new Gardalor.RealTimeFrameProviding.ArchiveRecChangedEvent(ArchiveRecordingActive));
            } else if (!alwaysOn)
                lock (_recordInitiators) {
                    Gardalor.Schedule.ScheduledTask task;
                    // Recording is marked inactive only when the last registered initiator is
                    // removed.
                    if (_recordInitiators.TryGetValue(initiator, out task)) {
                        _channelsSchedulePool.RemoveTask(task);
                        _recordInitiators.Remove(initiator);
                        if (_recordInitiators.Count == 0) {
                            if (updateState)
                                UpdateRecordInitiatorsState();
                            ArchiveRecordingActive = false;
                            _eventGenerator.FireNewChannelEvent(new Gardalor.RealTimeFrameProviding.ArchiveRecChangedEvent(false));
                        }
                    }
                }
            // Manual requests additionally report their enable state and duration.
            if (initiator == Gardalor.RecordInitiatorTypes.Manual)
                _eventGenerator.FireNewChannelEvent(new Gardalor.RealTimeFrameProviding.ManualRecChangedEvent(enable, durationMs));
        }
    }
    /// <summary>
    /// Frames at or after the cut-off stay in the queue.
    /// </summary>
    void SaveFramesBefore(Gardalor.DependentFrameQueue queue, System.DateTime time) {
        // The loop stops at the first frame not earlier than the cut-off, so an earlier frame
        // behind it also stays. Each dequeued frame is disposed by
        // SaveVideoFrameWithDependsToArchive.
        Gardalor.RealTimeFrameProviding.FrameRef frameRef;
        for (frameRef = queue.Peek(); frameRef != null && frameRef.FrameWrapper.TimeStamp < time; frameRef = queue.Peek())
            SaveVideoFrameWithDependsToArchive(queue.Dequeue());
    }
    /// <summary>
    /// Rewrites this channel's initiator list, with start times, in the server state, leaving it
    /// empty unless external recording is requested. The state is released in finally, and failures
    /// are logged rather than thrown.
    /// </summary>
    private void UpdateRecordInitiatorsState() {
        try {
            try {
                Gardalor.ClientServer.ChannelAnalyserState state = VideoServerFacade.GetServerState(Gardalor.ServerStateAccess.Write).GetChannelAnalyserState(_channelId);
                state.RecordInitiators.Clear();
                if (ExternalRecordingRequested) {
                    foreach (System.Collections.Generic.KeyValuePair<Gardalor.RecordInitiatorTypes, Gardalor.Schedule.ScheduledTask> pair in _recordInitiators)
                        state.RecordInitiators.Add(new System.Tuple<Gardalor.RecordInitiatorTypes, System.DateTime>(pair.Key, pair.Value.LocalStartDateTime));
                }
            } finally {
                VideoServerFacade.ReleaseServerState();
            }
        } catch (System.Exception ex) {
            LogHost.LogException(ex, string.Empty);
        }
    }
    /// <summary>
    /// Empties the router's queues and the channel item queue. The pending frames and the dependent
    /// chain are left untouched.
    /// </summary>
    public void ClearQueues() {
        _frameRouter.ClearQueues();
        ChannelItemQueue.Clear();
    }
    private void OnArchiveQueueChanged(object sender, QueueChangedEventArgs e) {
        SwitchQueues(e.OldQueue, e.NewQueue);
    }
}
