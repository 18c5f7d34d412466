/*
 * Handles each encoded frame of one channel. It counts null frames, drops frames with unusable
 * timestamps or without IFrameData, then logs and counts the rest. When silence detection and
 * decimation are both on, it runs motion detection, and it always hands the frame to the video
 * analysts. A motion result feeds the archive logic, the start/end tracker and the span
 * aggregator, and fires per-tag motion events at most once per second per tag. RefreshArchiveState
 * is a second way to drive the archive logic: it uses motion status reported by the server through
 * ServerEventWatcher instead of local detection.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Gardalor.Analysis;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

internal class MotionAnalysisChannel
{
    /// <summary>
    /// Capped at 10000 by ProcessFrame. RefreshArchiveState sets it to exactly 10000 when server
    /// status is stale and to 0 when it is fresh.
    /// </summary>
    private int _consecutiveNullFrames;
    /// <summary>
    /// Shared by every channel instance and incremented with Interlocked, so concurrent channels
    /// don't lose counts.
    /// </summary>
    private static int _totalProcessedFrames;
    private readonly ArchiveSettings _settings;

    private readonly ThrottledLogger _frameAnalysedLogger;

    private readonly ArchiveRecordingLogic _archiveLogic;

    private readonly ChannelEventForwarder _eventGenerator;

    private readonly MotionDetectorAdapter _motionDetector;

    private readonly VideoAnalystRunner _analystRunner;

    private readonly TagSelector _tagSelector;
    private readonly string _camDescription;

    private readonly MotionEventTracker _motionEventTracker;

    private readonly MotionEventAggregator _motionEventAggregator;

    private readonly ServerEventWatcher _serverEventWatcher;

    private readonly ChannelCounter _analyserPerformanceCounter;
    private readonly ServerRole _serverRole;
    /// <summary>
    /// Minimum spacing between motion events fired for the same tag guid.
    /// </summary>
    private readonly double _motionEventIntervalMs;
    /// <summary>
    /// Holds the last fired motion event time per tag guid. It is cleared whenever a no-motion
    /// event is fired, so after a quiet spell each tag's next motion event fires at once.
    /// </summary>
    private readonly Dictionary<Guid, DateTime> _lastMotionEventTimes;
    /// <summary>
    /// Keeps a primary server to one no-motion event per quiet spell. It is reset by any motion
    /// frame.
    /// </summary>
    private volatile bool _noMotionEventSent;

    public int ConsecutiveNullFrames
    {
        get { return _consecutiveNullFrames; }
        private set { _consecutiveNullFrames = value; }
    }

    public static int TotalProcessedFrames
    {
        get { return _totalProcessedFrames; }
    }

    public MotionAnalysisChannel(SecChannel chDef, ArchiveSettings parameters, ThrottledLogger frameAnalysedLogger, ArchiveRecordingLogic archiveLogic, ChannelEventForwarder eventGenerator, MotionDetectorAdapter motionDetector, IReadOnlyList<VideoAnalyst> enabledAnalysts, string camDescription, ServerEventReceiver serverEventReceiver, ChannelCounter analyserPerformanceCounter, ServerRole serverRole, IReadOnlyDictionary<Guid, BaseVideoAnalyst> baseAnalysts)
    {
        _settings = parameters;
        _frameAnalysedLogger = frameAnalysedLogger;
        _archiveLogic = archiveLogic;
        _eventGenerator = eventGenerator;
        _motionDetector = motionDetector;
        _camDescription = camDescription;
        _serverRole = serverRole;
        _analystRunner = new VideoAnalystRunner();
        _analystRunner.Initialize(chDef.Name, enabledAnalysts, baseAnalysts);
        _tagSelector = new TagSelector();
        _analyserPerformanceCounter = analyserPerformanceCounter;
        _motionEventTracker = new MotionEventTracker(chDef.MotionStartEndEventEnabled);
        _motionEventAggregator = new MotionEventAggregator();
        // The watcher subscribes to the receiver for this channel's id. Shutdown disposes it to
        // unsubscribe.
        _serverEventWatcher = new ServerEventWatcher(serverEventReceiver, chDef.Id);
        _motionEventIntervalMs = 1000.0;
        _lastMotionEventTimes = new Dictionary<Guid, DateTime>();
    }

    public void ProcessFrame(IEncodedFrame frame)
    {
        if (frame == null)
        {
            // The cap keeps the counter from growing without bound during long outages.
            if (ConsecutiveNullFrames < 10000)
            {
                ConsecutiveNullFrames++;
            }

            return;
        }

        ConsecutiveNullFrames = 0;
        // The null-frame count is already reset here, so a frame with a bad timestamp still counts
        // as a live frame.
        if (frame.TimeStamp <= DateTimeExtensions2.MinSafeDate)
        {
            return;
        }

        IFrameData frameData;
        // Frames that are not IFrameData are dropped before logging and counting.
        if ((frameData = frame as IFrameData) == null)
        {
            return;
        }

        string text = string.Format("srcId={0}, encFormat={1}, camDescr={2}", frameData.FrameId, frameData.EncodingFormat, _camDescription);
        _frameAnalysedLogger.LogInfoThrottled("FrameAnalysed", text, false);
        _analyserPerformanceCounter?.IncrementFirst();
        Interlocked.Increment(ref _totalProcessedFrames);
        MotionMap mm = null;
        // Without both settings the analysts receive a null motion map.
        if (_settings.IsSilenceDetectionEnabled && _settings.IsDecimationEnabled)
        {
            mm = DetectMotion(frameData);
        }

        RunVideoAnalysts(frameData, mm);
    }

    public void Shutdown()
    {
        _motionEventAggregator?.Dispose();
        _serverEventWatcher?.Dispose();
        _analystRunner?.Stop();
    }

    private MotionMap DetectMotion(IFrameData frameData)
    {
        bool isCompressed = FrameEncodingHelper.IsCompressedVideo(frameData.EncodingFormat);
        // Recomputed on every frame: detection is enabled only while playback runs and the frame
        // is compressed video.
        bool motionDetectionEnabled = _settings.IsPlaybackRunning && isCompressed;
        _motionDetector.MotionDetectionEnabled = motionDetectionEnabled;
        MotionMap motionMap = _motionDetector.DetectMotion(frameData);
        DateTime timeStamp = frameData.TimeStamp;
        if (motionMap != null && motionMap.MotionExists)
        {
            _archiveLogic.RegisterMotion(timeStamp);
            _noMotionEventSent = false;
            MotionSample[] zones = MotionMapHelper.GetMotionZones(motionMap, _motionDetector.Zones);
            _tagSelector.Initialize(zones);
            _motionEventTracker.OnMotionZones(zones);
            _motionEventAggregator.OnMotionDetected(timeStamp);
            Guid guid = _tagSelector.SelectGuid();
            DateTime value;
            // A motion event fires for the selected tag when it has no recorded time yet, or when
            // IsTimeOver reports 1000 ms passed since its last one. Skipped frames still update
            // the archive, tracker and aggregator.
            if (!_lastMotionEventTimes.TryGetValue(guid, out value) || TimeSpanComparer.IsTimeOver(timeStamp, value, _motionEventIntervalMs, true))
            {
                _eventGenerator.FireNewChannelEvent(new MotionDetectionEvent(frameData.FrameId2, timeStamp, MotionMapHelper.GetMotionLevel(motionMap), MotionMapHelper.GetMotionRegions(motionMap), MotionMapHelper.GetMotionPoints(motionMap), motionMap.Width, motionMap.Height, motionMap.ColorMap, guid));
                _lastMotionEventTimes[guid] = timeStamp;
            }

            // Follows RegisterMotion so the recording update sees the motion just registered.
            _archiveLogic.UpdateRecording();
        }
        else
        {
            _motionEventTracker.OnNoMotion(timeStamp);
            _motionEventAggregator.OnNoMotion(timeStamp);
            _archiveLogic.RegisterNoMotion(timeStamp);
            // On a backup server a no-motion event is fired for every motion-free frame, not just
            // the first.
            if (!_noMotionEventSent || _serverRole == ServerRole.Backup)
            {
                NoMotionDetectionEvent rawEvent = new NoMotionDetectionEvent(frameData.FrameId2, frameData.TimeStamp);
                _eventGenerator.FireNewChannelEvent(rawEvent);
                _noMotionEventSent = true;
                _lastMotionEventTimes.Clear();
            }
        }

        // Runs after either branch, so events the tracker produced from this frame's zones or
        // silence are fired in the same call, before the aggregator's spans.
        IEnumerable<RawEvent> motionEvents = _motionEventTracker.GetMotionEvents();
        foreach (RawEvent item in motionEvents)
        {
            _eventGenerator.FireNewChannelEvent(item);
        }

        // The aggregator empties its list here, so each completed span is fired only once, whether
        // it was closed by this frame or by its timer.
        IEnumerable<MotionDetectedEvent> lastsMotionDetectedEventsAndClear = _motionEventAggregator.GetLastsMotionDetectedEventsAndClear();
        foreach (MotionDetectedEvent motionEvent in lastsMotionDetectedEventsAndClear)
        {
            _eventGenerator.FireNewChannelEvent(motionEvent);
        }

        return motionMap;
    }

    /// <summary>
    /// Ten thousand is the same value ProcessFrame's cap reaches, so stale server status looks the
    /// same as a long run of null frames.
    /// </summary>
    public void RefreshArchiveState()
    {
        if (!_serverEventWatcher.IsStatusFresh)
        {
            ConsecutiveNullFrames = 10000;
            return;
        }

        ConsecutiveNullFrames = 0;
        bool motionExists = _serverEventWatcher.IsMotionDetected;
        DateTime lastMotionEventTime = _serverEventWatcher.LastMotionEventTime;
        if (motionExists)
        {
            // The archive is given the server's event time, not the current time, and the
            // recording update follows as in local detection.
            _archiveLogic.RegisterMotion(lastMotionEventTime);
            _archiveLogic.UpdateRecording();
        }
        else
        {
            _archiveLogic.RegisterNoMotion(lastMotionEventTime);
        }
    }

    private void RunVideoAnalysts(IFrameData frameData, MotionMap motionMap)
    {
        if (_analystRunner.EnabledAnalystCount != 0)
        {
            // decodedFrame is null when the frame is not decoded; the runner receives both forms.
            IDecodedFrame decodedFrame = frameData as IDecodedFrame;
            _analystRunner.ProcessFrame(frameData, decodedFrame, motionMap, _motionDetector);
        }
    }
}
