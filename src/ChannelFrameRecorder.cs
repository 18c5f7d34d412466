/*
 * Decides, frame by frame, which of a channel's video and sound frames are written to the archive,
 * and also saves detection and queued events. ProcessFrames does the work in a fixed order: it
 * drains the video queue from the frame router, then sound frames, then face and motion
 * detections, then the event queue. Events in that queue set the last motion time and the last
 * no-motion time, and the window checks for video and sound frames read both. A frame that can't
 * be decided yet is held in a field until the next call. Video frames that are not written wait in
 * a parked queue, so the P-frames before a written frame are written ahead of it.
 * SetRecordingState and SetEnableArchiveState run under _m_reclock and place one-shot tasks for
 * each initiator on the schedule pool.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Gardalor;
using Gardalor.Action_;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Schedule;
using Gardalor.ScheduledReports;

/// <summary>
/// Its state lasts between calls: held frames, the parked queue, motion times and a cached session
/// check. RecordingRequested is volatile because the frame loops read it without taking _m_reclock.
/// </summary>
internal class ChannelFrameRecorder : IChannelProcessor
{
    /// <summary>
    /// The video frame taken off the router queue but not yet written, parked or dropped. When a
    /// loop breaks, the frame stays here and is looked at again on the next ProcessFrames call.
    /// SyncDependedFramesToWriteToArchive sets it back to null.
    /// </summary>
    private FrameRef _archiveVideoFrame;
    /// <summary>
    /// Counts ProcessArchiveVideoFrames calls that find no video frame at all. It is reset to 0
    /// whenever a frame is present. See the threshold check at the end of that method.
    /// </summary>
    private int _m_archiveFrameWaitCounter;
    /// <summary>
    /// The parked queue of video frames that were not written. Each non-P frame clears it before
    /// being added, so it only holds the current group of pictures. A later P-frame write empties
    /// it first.
    /// </summary>
    private readonly DependentFrameQueue _m_archiveFrameQueue;
    private readonly AntiFloodPolicy _m_channelFrameAnalysedLogger;
    private readonly ExternalArchiveSyncAdapter _m_externalArchiveSyncsAdapter;
    private readonly IEventArchiveWriter _m_archiveWriter;
    private readonly string _m_camDescr;
    /// <summary>
    /// Thins written frames while IsRunning is set (see _ifArchiveFrameTimeStampRight). It is built
    /// from SampleIntervalSeconds when recording or scheduling is on, and from 5.0 otherwise.
    /// </summary>
    private readonly RateLimiter _archiveProcessingAgent;
    public readonly SoundQueue SoundFrameQueue;
    public readonly DataQueue<CoreEvent> EventQueue;
    /// <summary>
    /// Set from motion and sound-alert event times. It stays at SafeMinDate until the first such
    /// event, which leaves the motion window closed.
    /// </summary>
    private DateTime _m_lastMotionTime;
    private FrameRef _archiveSoundFrame;
    /// <summary>
    /// The object compared against the writer's session when no archive writer is given.
    /// </summary>
    private readonly ISelfComparable _archiveLimitter;
    /// <summary>
    /// The value compared with the writer's current session in SaveFrame and SaveEvent. When the
    /// two are equivalent, nothing is written. It also sets the synchronizer queue size in the
    /// constructor.
    /// </summary>
    private readonly ISelfComparable _m_channelSetting;
    /// <summary>
    /// Timestamp of the last video frame that any writer accepted.
    /// SyncDependedFramesToWriteToArchive uses it to trim the router's video queue.
    /// </summary>
    private DateTime _m_lastReceivedFrame;
    private readonly ReadOnlyCollection<ArchiveDataWriter> _m_framesWritersStreams;
    private readonly ChannelSettings _m_channelTypeSetting;
    private bool _isArchiveActive;
    private readonly EventGeneratorBase _m_eventGenerator;
    private readonly ISchedulePlanner _m_analyser;
    private readonly object _m_reclock;
    private readonly SchedulePool _schedulePool;
    private readonly IRecordRateLimiter _framesProducersControlAgent;
    /// <summary>
    /// Set when a video write is skipped by the session check. P-frames are then counted as skipped
    /// until the next I-frame clears it, so no P-frame is written without its reference frame.
    /// </summary>
    private bool _m_skipUntilKeyFrame;
    /// <summary>
    /// Set from NoMotionDetectionEvent times. _ifFrameTooOldToWait uses it to stop waiting on
    /// frames.
    /// </summary>
    private DateTime _m_lastUserWantTimeTime;
    private volatile bool m_isUserArchiveWant;
    private readonly Guid _m_channelId;
    /// <summary>
    /// Timer and cached result for the session check. They are shared by SaveFrame and SaveEvent,
    /// so the writer is asked at most once per 1000 interval of TimeUtils.RestartIfTimeOver, and
    /// the other calls reuse the result.
    /// </summary>
    private int _m_lastGcCollectMilliseconds;
    private bool _m_lastGcCollectStartWritingResult;
    /// <summary>
    /// Holds one auto-disable recording task per initiator. Access is under a lock on the
    /// dictionary itself, taken inside _m_reclock.
    /// </summary>
    private readonly Dictionary<RecordInitiatorTypes, ScheduledTask> _recordInitiators;
    /// <summary>
    /// Holds one task per initiator that turns the record-rate limit back on. Entries are added but
    /// never removed here, so later calls for the same initiator reuse the task and only push its
    /// start time later.
    /// </summary>
    private readonly ConcurrentDictionary<RecordInitiatorTypes, ScheduledTask> _setRecTempStateInitiators;
    /// <summary>
    /// Exposed as FaceDetectionQueue and drained by ProcessFaceDetections.
    /// </summary>
    private readonly DataQueue<FrameDetections> _m_arcivingPipeFrameQueue;
    private readonly FrameStreamRouter _m_mediaFrameSaver;
    private readonly FrameMetrics _m_channelAnalyserPerfomanceCounter;

    public ChannelFrameRecorder(AntiFloodPolicy frameAnalysedLogger, IEventArchiveWriter archiveWriter, string camDescr,
     ReadOnlyCollection<ArchiveDataWriter> framesWriterStreams,
      EventGeneratorBase eventGenerator, ChannelAnalyser analyser, SecChannel secChannel,
      ExternalArchiveSyncAdapter externalArchiveSyncsAdapter, Gardalor.ConfigProviding.IReplicationArchiveProvider replicationArchiveProvider,
       IChannelsConfigReader channelsConfigReader, IMultiServerConfigReader multiServerConfigReader, FrameMetrics channelAnalyserPerfomanceCounter)
    {
        // The capacity arguments are passed to the queue types as they stand.
        _m_archiveFrameQueue = new DependentFrameQueue(512, 5000, false);
        SoundFrameQueue = new SoundQueue(256, 64, false);
        EventQueue = new DataQueue<CoreEvent>(256, false, false);
        _m_lastMotionTime = TimeUtils.SafeMinDate;
        _archiveLimitter = new RateLimiter3(3000, 300);
        _m_reclock = new object();
        _m_lastUserWantTimeTime = TimeUtils.SafeMinDate;
        _recordInitiators = new Dictionary<RecordInitiatorTypes, ScheduledTask>();
        _setRecTempStateInitiators = new ConcurrentDictionary<RecordInitiatorTypes, ScheduledTask>();
        _m_arcivingPipeFrameQueue = new DataQueue<FrameDetections>(64, false, false);
        _m_channelFrameAnalysedLogger = frameAnalysedLogger;
        _m_archiveWriter = archiveWriter;
        _m_camDescr = camDescr;
        _m_channelTypeSetting = analyser.Settings;
        _m_framesWritersStreams = framesWriterStreams;
        _m_eventGenerator = eventGenerator;
        _m_analyser = analyser;
        _m_externalArchiveSyncsAdapter = externalArchiveSyncsAdapter;

        _schedulePool = new SchedulePool(secChannel);
        var reportEngine = analyser.ScheduledReportEngine;
        // Because of the "as" cast, any analyst that is not an IScheduledReportGenerator appears
        // in this list as null.
        var actions = analyser.Analysts.Select(analyst => analyst as IScheduledReportGenerator).ToList();
        reportEngine.AddActionsByChannel(secChannel, actions);
        // StopProduceScheduleTasks removes this subscription again.
        _schedulePool.ReportGenerationDue += reportEngine.GenerateReport;
        _m_channelId = secChannel.Id;
        _m_channelAnalyserPerfomanceCounter = channelAnalyserPerfomanceCounter;

        // Without a writer, recording is turned off on the shared settings object. ProcessFrames
        // then skips the archive video and sound loops, and SetRecordingState returns at once.
        if (archiveWriter == null)
        {
            _m_channelTypeSetting.IsRecordingEnabled = false;
        }

        if (_m_channelTypeSetting.IsRecordingEnabled || _m_channelTypeSetting.UseSchedule)
        {
            _archiveProcessingAgent = new RateLimiter(_m_channelTypeSetting.SampleIntervalSeconds);
        }
        else
        {
            _archiveProcessingAgent = new RateLimiter(5.0);
        }
        _m_channelSetting = archiveWriter == null ? _archiveLimitter : archiveWriter.Session;
        // Integer division with a floor of 1. A MaxQueueSize of 100 gives 12; any value from 0 to
        // 15 gives 1.
        var maximumUsersInQueue = Math.Max(1, _m_channelSetting.MaxQueueSize / 8);
        _m_externalArchiveSyncsAdapter.TryInitializeSynchronizers(_m_archiveWriter, maximumUsersInQueue, replicationArchiveProvider, channelsConfigReader, multiServerConfigReader);
        // Producer rate control is used only when tracking is on and the archive stream is not the
        // main stream. Otherwise frames pass through without limits.
        if (!_m_channelTypeSetting.IsTracking || secChannel.ArchiveStreamType == StreamTypes.Main)
        {
            _framesProducersControlAgent = new NoRateLimit();
        }
        else
        {
            _framesProducersControlAgent = new FramesProducersControlAgent(_schedulePool);
        }

        StreamTypes streamType = secChannel.UseAlternativeStream ? secChannel.ArchiveStreamType : StreamTypes.Main;

        _m_mediaFrameSaver = new FrameStreamRouter(streamType, _framesProducersControlAgent);
        // When the router reports media saved, the held and queued frames older than the first
        // live frame are flushed. See SyncDependedFramesToWriteToArchive.
        _m_mediaFrameSaver.MarkMediaSaved += (o, args) => 
        {
            SyncDependedFramesToWriteToArchive(args.VideoQueueInstance, args.SoundQueueInstance);
        };
    }

    /// <summary>
    /// A plain flag with no lock. It is set by SaveFrame, SetRecordingState, event processing and
    /// the give-up paths of both frame loops, and it gates SyncDependedFramesToWriteToArchive.
    /// </summary>
    public bool ArchiveRecording
    {
        get
        {
            return _isArchiveActive;
        }
        set
        {
            _isArchiveActive = value;
        }
    }

    /// <summary>
    /// True after the last SetRecordingState call that asked to start, whichever initiator made it.
    /// It counts as a reason to record in _isMarkedArchiveNeed and ProcessFaceDetections.
    /// </summary>
    public bool RecordingRequested
    {
        get
        {
            return m_isUserArchiveWant;
        }
        set
        {
            m_isUserArchiveWant = value;
        }
    }

    public IArchiveVideoQueues FrameRouter
    {
        get
        {
            return _m_mediaFrameSaver;
        }
    }

    public DataQueue<FrameDetections> FaceDetectionQueue
    {
        get
        {
            return _m_arcivingPipeFrameQueue;
        }
    }

    public void SetLastMotionTime(DateTime time)
    {
        _m_lastMotionTime = time;
    }

    public void SetLastUserWantTime(DateTime time)
    {
        _m_lastUserWantTimeTime = time;
    }

    /// <summary>
    /// Drains the queue fully. Every entry with faces raises a FacesDetectedResultsEvent. Its
    /// detection events are stored only when recording is enabled and a manual request, the archive
    /// mode or a schedule allows it. Entries with motion objects but no faces raise and store
    /// nothing here.
    /// </summary>
    private void ProcessFaceDetections()
    {
        FrameDetections frameDetections;
        while ((frameDetections = _m_arcivingPipeFrameQueue.Dequeue()) != null)
        {
            if (frameDetections.Faces != null && frameDetections.Faces.Count > 0)
            {
                _m_eventGenerator.FireNewChannelEvent(new FacesDetectedResultsEvent(frameDetections.FrameId,
                                                          frameDetections.ChannelId, frameDetections.Faces));

                if (_m_channelTypeSetting.IsRecordingEnabled)
                {
                    {
                        if (RecordingRequested || _m_channelTypeSetting.ArchiveMode == ChannelArchiveModes.AlwaysOn ||
                        _m_channelTypeSetting.ArchiveMode == ChannelArchiveModes.MDandManual ||
                        _m_analyser.IsSheduled(frameDetections.ChannelId, SelectedStatus.Always) || _m_analyser.IsSheduled(frameDetections.ChannelId, SelectedStatus.ByDetection))
                        {
                            SaveDetectionEvents(frameDetections);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs on each call in this order: video, sound (only when IsAlarmEnabled is also set),
    /// detections, then events. Events are processed last, so a motion time they set affects the
    /// window checks only on the next call.
    /// </summary>
    public void ProcessFrames()
    {
        if (_m_channelTypeSetting.IsRecordingEnabled)
        {
            ProcessArchiveVideoFrames();
            if (_m_channelTypeSetting.IsAlarmEnabled)
            {
                ProcessArchiveSoundFrames();
            }
        }

        if (_m_channelTypeSetting.EnableMotionDetection)
        {
            ProcessFaceDetections();
        }

        ProcessEventQueue();
    }

    public void StartScheduledTasks()
    {
        _schedulePool.StartTasksFromPoolIfNeed();
    }

    public void StopProduceScheduleTasks()
    {
        // Only a ChannelAnalyser is unhooked from report generation. Terminate runs either way.
        ChannelAnalyser a = (this._m_analyser as ChannelAnalyser);
        if (a != null)
        {
            if (_schedulePool != null)
            {
                _schedulePool.ReportGenerationDue -= a.ScheduledReportEngine.GenerateReport;
            }

            a.ScheduledReportEngine.RemoveActionsByChannelId(_m_channelId);
        }
        _schedulePool.Terminate();
    }

    /// <summary>
    /// Builds one channel event per face rectangle and one per motion region. Each event carries
    /// the frame timestamp and the empty system initiator. Every event goes through SaveEvent, so
    /// the session check can still skip it.
    /// </summary>
    public void SaveDetectionEvents(FrameDetections frameDetections)
    {
        FrameDetections r = frameDetections;
        if (r.Faces != null && r.Faces.Count > 0)
        {
            foreach (System.Windows.Rect rect in r.Faces)
            {
                var e = new FaceDetectedEvent(r.ChannelId, null, System.Guid.NewGuid(),
                 System.Guid.Empty, rect.Left, rect.Top, rect.Right, rect.Bottom);
                CoreEvent coreEvent = CoreEvent.CreateChannelEvent(r.TimeStamp, e,
                 SystemInitiatorFactory.GetInitiator(SystemInitiatorTypes.Empty), EventCategories.None);

                SaveEvent(coreEvent);
            }
        }

        if (r.MotionObjects != null && r.MotionObjects.Count > 0)
        {
            foreach (MapRegion region in r.MotionObjects)
            {
                // The region kind is serialized to bytes when present and passed as null
                // otherwise.
                byte[] binaryData = region.Kind != null ? region.Kind.ToBytes() : null;
                var rect = region.Bounds;
                var motionEvent = new Gardalor.RealTimeFrameProviding.MotionObjectEvent(r.ChannelId, null,
                    region.Id, region.Id, rect.Left, rect.Top, rect.Right, rect.Bottom, binaryData, null);


                CoreEvent coreEvent = CoreEvent.CreateChannelEvent(r.TimeStamp, motionEvent,
                    SystemInitiatorFactory.GetInitiator(SystemInitiatorTypes.Empty), EventCategories.None);

                SaveEvent(coreEvent);
            }
        }
    }

    /// <summary>
    /// Each pass decides the fate of the held frame. If it is in the recording window, it is held
    /// when too recent, and otherwise written (with its parked P-frames) or parked. Out of the
    /// window, it is held while still worth waiting for, and otherwise recording is flagged off and
    /// the frame is parked. The loop ends when the queue is empty or a frame is held.
    /// </summary>
    private void ProcessArchiveVideoFrames()
    {
        DependentFrameQueue _mediaArchiveFramesList = _m_mediaFrameSaver.GetVideoQueue();
        do
        {
            if (_archiveVideoFrame != null)
            {
                _m_archiveFrameWaitCounter = 0;
                RawFrameWrapper curFrame = _archiveVideoFrame.FrameWrapper;
                DateTime ts = curFrame.TimeStamp;
                // The sync notice, log line and metric come before the decision. A frame that is
                // held and looked at again on the next call is reported once more.
                _m_externalArchiveSyncsAdapter.TryNotifyAboutRealtimeVideoFrame(curFrame);
                _m_channelFrameAnalysedLogger.LogMessage("FrameSaved", string.Format("srcId={0}, frameType={1}, encFormat={2}, camDescr={3}", _archiveVideoFrame.SrcId,
                    curFrame.FrameType, curFrame.EncodingFormat, _m_camDescr), false);
                _m_channelAnalyserPerfomanceCounter?.IncrementArchiveFramesSaved();
                if (_isMarkedArchiveNeed(ts))
                {
                    if (_ifFrameTooRecentToSave(ts))
                    {
                        break;
                    }

                    if (_ifArchiveFrameTimeStampRight(ts))
                    {
                        SaveVideoFrameWithDependsToArchive(_archiveVideoFrame);
                    }
                    else
                    {
                        SendVideoFrameToDependentQueue(_archiveVideoFrame);
                    }

                    // The next frame is taken whether this one was written or parked. Only the two
                    // break paths keep a frame in _archiveVideoFrame.
                    _archiveVideoFrame = _mediaArchiveFramesList.Dequeue();
                }
                else
                {
                    if (!_ifFrameTooOldToWait(ts))
                    {
                        break;
                    }
                    else
                    {
                        if (_isArchiveActive == true)
                        {
                            _isArchiveActive = false;
                            _m_eventGenerator.FireNewChannelEvent(new ArchiveRecChangedEvent(_isArchiveActive));
                        }
                        SendVideoFrameToDependentQueue(_archiveVideoFrame);
                        _archiveVideoFrame = _mediaArchiveFramesList.Dequeue();
                    }
                }
            }
            else
            {
                _archiveVideoFrame = _mediaArchiveFramesList.Dequeue();
            }
        }
        while (_archiveVideoFrame != null);

        // Counts calls that found no video frame. After 401 such calls in a row (401 × 100 = 40100
        // > 40000), recording is flagged off and an ArchiveRecChangedEvent is raised.
        _m_archiveFrameWaitCounter++;
        if (_m_archiveFrameWaitCounter * 100 > 40000)
        {
            _m_archiveFrameWaitCounter = 0;
            if (_isArchiveActive == true)
            {
                _isArchiveActive = false;
                _m_eventGenerator.FireNewChannelEvent(new ArchiveRecChangedEvent(_isArchiveActive));
            }
        }
    }

    /// <summary>
    /// Called when the router reports media saved. The first queue is the router's video queue and
    /// the second its sound queue. It only acts while ArchiveRecording is true.
    /// </summary>
    private void SyncDependedFramesToWriteToArchive(DependentFrameQueue dependentFrameQueueInstance, DependentFrameQueue dependentFrameQueueInstance1)
    {
        if (!ArchiveRecording)
        {
            return;
        }

        // The predicate is true for frames stamped more than 20 ms before the last written frame.
        // For example, with a last write at 12:00:00.000, frames after 11:59:59.980 match.
        Func<FrameRef, bool> realtimeVideoFrame = fr => fr.FrameWrapper.TimeStamp > _m_lastReceivedFrame.AddMilliseconds(-20);
        dependentFrameQueueInstance.Shrink(realtimeVideoFrame);

        // The first remaining live frame sets the cut-off. Everything older in the held slot, the
        // parked queue and the second queue is written before it.
        FrameRef realtimeFramesBeginElement = dependentFrameQueueInstance.Peek();

        if (realtimeFramesBeginElement != null)
        {
            DateTime ts = realtimeFramesBeginElement.FrameWrapper.TimeStamp;
            FrameRef archivedFrame = _archiveVideoFrame;

            if (archivedFrame != null)
            {
                // A held frame older than the cut-off is written, and otherwise disposed. Either
                // way the held slot is emptied so it is not handled twice.
                if (archivedFrame.FrameWrapper.TimeStamp < ts)
                {
                    SaveVideoFrameWithDependsToArchive(archivedFrame);
                }
                else
                {
                    archivedFrame.Dispose();
                }
            }
            _archiveVideoFrame = null; // reset!

            SaveQueuedFramesBefore(_m_archiveFrameQueue, ts);
            SaveQueuedFramesBefore(dependentFrameQueueInstance1, ts);

        }
    }

    /// <summary>
    /// Only applies while IsRunning or IsTracking is set (the | evaluates both). It compares with
    /// UtcNow, so timestamps are treated as UTC. With a MotionThreshold of 5, any frame newer than
    /// 5 seconds is held back.
    /// </summary>
    private bool _ifFrameTooRecentToSave(DateTime ts)
    {
        if (!(this._m_channelTypeSetting.IsRunning | this._m_channelTypeSetting.IsTracking))
        {
            return false;
        }
        return ts > DateTime.UtcNow.AddSeconds(-_m_channelTypeSetting.MotionThreshold);
    }

    private bool _isQueueOverloaded()
    {
        // True when ShowLabels is set and the analyser queue holds more than 300 items. For
        // example, a length of 301 gives 30100 > 30000.
        return _m_channelTypeSetting.ShowLabels && 100 * _m_analyser.QueueLength > 30000;
    }

    private void SaveVideoFrameWithDependsToArchive(FrameRef archiveVideoFrame)
    {
        try
        {
            // A P-frame needs its earlier frames. Every parked frame is written first, in queue
            // order, and each is disposed by the using block. If one write fails, the method
            // returns without writing this frame.
            if (archiveVideoFrame.FrameWrapper.IsPFrame())
            {
                while (true)
                {
                    using (FrameRef dependentFrame = _m_archiveFrameQueue.Dequeue())
                    {
                        if (dependentFrame == null)
                        {
                            break;
                        }
                        if (!SaveFrame(dependentFrame.FrameWrapper))
                        {
                            return;
                        }
                    }
                }
            }
            else
            {
                // A non-P frame needs nothing before it, so the parked frames are discarded.
                _m_archiveFrameQueue.Clear();
            }
            SaveFrame(archiveVideoFrame.FrameWrapper);
        }
        finally
        {
            // The frame passed in is always disposed here, on every path, including the early
            // return.
            archiveVideoFrame.Dispose();
        }
    }

    private void SendVideoFrameToDependentQueue(FrameRef archiveVideoFrame)
    {
        // A non-P frame starts a new group, so the old parked frames are dropped. Later P-frames
        // then queue behind this frame.
        if (!archiveVideoFrame.FrameWrapper.IsPFrame())
        {
            _m_archiveFrameQueue.Clear();
        }
        _m_archiveFrameQueue.Enqueue(archiveVideoFrame);
    }

    private bool _isMarkedArchiveNeed(DateTime ts)
    {
        // Motion window: applies in MDandManual mode or a ByDetection schedule. The frame must be
        // at most ObjectThreshold seconds after the last motion when any of the listed flag
        // conditions hold, or at or before the last motion while running. There is no lower bound,
        // so earlier frames still in the queue qualify.
        bool rv = (_m_channelTypeSetting.ArchiveMode == ChannelArchiveModes.MDandManual
                  || _m_analyser.IsSheduled(ts, SelectedStatus.ByDetection))
                  && ((!_m_channelTypeSetting.IsNotificationEnabled
                       || !_m_channelTypeSetting.IsRunning
                       || _m_channelTypeSetting.IsAudioEnabled
                       || _m_channelTypeSetting.IsCloudUploadEnabled)
                      && ts <= _m_lastMotionTime.AddSeconds(_m_channelTypeSetting.ObjectThreshold)
                      || _m_channelTypeSetting.IsRunning && ts <= _m_lastMotionTime);

        // The | binds before ||. The result is true for AlwaysOn mode, a user request, an Always
        // schedule, or the motion window, and also in MDandManual mode when the analyser queue is
        // overloaded. For example, with last motion at 10:00:00, an ObjectThreshold of 10 and
        // notifications off, a frame at 10:00:08 passes and one at 10:00:12 does not.
        return ((_m_channelTypeSetting.ArchiveMode == ChannelArchiveModes.AlwaysOn
                 || this.m_isUserArchiveWant
                 || _m_analyser.IsSheduled(ts, SelectedStatus.Always))
                | rv
                   || _m_channelTypeSetting.ArchiveMode == ChannelArchiveModes.MDandManual && _isQueueOverloaded());
    }

    private bool _ifArchiveFrameTimeStampRight(DateTime ts)
    {
        // Frames with no real timestamp are never written directly. The caller parks them instead.
        if (ts <= TimeUtils.SafeMinDate)
        {
            return false;
        }

        // With no rate limit running, every frame in the window is written.
        if (!_m_channelTypeSetting.IsRunning)
        {
            return true;
        }

        // A frame stamped exactly at the last motion time is written if MarkTime returns true.
        // Other frames are written only if TryAcquire allows them, and the rest are parked.
        if (ts == _m_lastMotionTime && _archiveProcessingAgent.MarkTime(ts))
        {
            return true;
        }

        return _archiveProcessingAgent.TryAcquire(ts);
    }

    /// <summary>
    /// Decides whether a frame outside the window is dropped from waiting or kept for a later call.
    /// Every case requires the frame to be older than now minus MotionThreshold. For example, with
    /// a threshold of 5, a frame 6 seconds old and the last motion 20 seconds ago, the third case
    /// returns true.
    /// </summary>
    private bool _ifFrameTooOldToWait(DateTime ts)
    {
        // The frame is older than the threshold before the last no-motion time.
        if (ts < _m_lastUserWantTimeTime.AddSeconds(-_m_channelTypeSetting.MotionThreshold) && ts < DateTime.UtcNow.AddSeconds( -_m_channelTypeSetting.MotionThreshold))
        {
            return true;
        }

        // A no-motion event arrived after the last motion, so no window is coming for this frame.
        if (_m_lastUserWantTimeTime > _m_lastMotionTime &&
            ts < DateTime.UtcNow.AddSeconds(-_m_channelTypeSetting.MotionThreshold))
        {
            return true;
        }

        // No motion in the last 15 seconds.
        if (ts < DateTime.UtcNow.AddSeconds(-_m_channelTypeSetting.MotionThreshold) &&
            _m_lastMotionTime < DateTime.UtcNow.AddSeconds(-15))
        {
            return true;
        }

        // In OnlyManual mode, only a manual request opens the window, so an old frame is not
        // waited on.
        return _m_channelTypeSetting.ArchiveMode == ChannelArchiveModes.OnlyManual &&
        ts < DateTime.UtcNow.AddSeconds(-_m_channelTypeSetting.MotionThreshold);
    }

    private void ProcessArchiveSoundFrames()
    {
        // On overload, every queued sound frame is discarded and the flag is reset. A frame
        // already held in _archiveSoundFrame is kept.
        if (SoundFrameQueue.Overload)
        {
            SoundFrameQueue.Clear();
            SoundFrameQueue.ClearOverloadFlag();
        }

        // This loop makes the same window and age decisions as the video loop. There is no parked
        // queue, no thinning and no idle counter: each decided frame is written or dropped, then
        // disposed.
        do
        {
            if (_archiveSoundFrame != null)
            {
                DateTime ts = _archiveSoundFrame.FrameWrapper.TimeStamp;
                if (_isMarkedArchiveNeed(ts))
                {
                    if (_ifFrameTooRecentToSave(ts))
                    {
                        break;
                    }
                    // The write result is ignored. The frame is disposed and the next one taken
                    // either way.
                    SaveFrame(_archiveSoundFrame.FrameWrapper);
                    _archiveSoundFrame.Dispose();
                    _archiveSoundFrame = SoundFrameQueue.Dequeue();
                }
                else
                {
                    if (!_ifFrameTooOldToWait(ts))
                    {
                        break;
                    }
                    else
                    {
                        if (_isArchiveActive == true)
                        {
                            _isArchiveActive = false;
                            _m_eventGenerator.FireNewChannelEvent(new ArchiveRecChangedEvent(_isArchiveActive));
                        }
                        _archiveSoundFrame.Dispose();
                        _archiveSoundFrame = SoundFrameQueue.Dequeue();
                    }
                }
            }
            else
            {
                _archiveSoundFrame = SoundFrameQueue.Dequeue();
            }
        }
        while (_archiveSoundFrame != null);
    }

    /// <summary>
    /// Returns true only when at least one writer accepted the frame. It returns false with no
    /// writer, for a P-frame while IsRunning, when the session check skips the frame, when every
    /// writer refuses it, or for a frame that is neither video nor sound.
    /// </summary>
    private bool SaveFrame(RawFrameWrapper rawFrameWrapper)
    {
        if (_m_archiveWriter == null) return false;

        if (rawFrameWrapper.IsVideoFrame())
        {
            // While the rate limit runs, P-frames are never written. Only key frames reach the
            // archive.
            if (rawFrameWrapper.IsPFrame() && _m_channelTypeSetting.IsRunning)
            {
                return false;
            }

            bool isIFrame = !rawFrameWrapper.IsPFrame();
            if (isIFrame)
            {
                _m_skipUntilKeyFrame = false;
            }
            if (isIFrame || !_m_skipUntilKeyFrame)
            {
                // Refreshes the cached session check at most once per interval. In between, the
                // last result is reused.
                if (TimeUtils.RestartIfTimeOver(ref _m_lastGcCollectMilliseconds, 1000.0))
                {
                    _m_lastGcCollectStartWritingResult = _m_archiveWriter.GetCurrentSession().IsEquivalentTo(_m_channelSetting);
                }

                // The writer's current session is equivalent to _m_channelSetting, so the frame is
                // counted as skipped. Following P-frames are also skipped until an I-frame
                // arrives.
                if (_m_lastGcCollectStartWritingResult)
                {
                    ChannelAnalyser.SharedStateFlag = true;
                    _m_skipUntilKeyFrame = true;
                    System.Threading.Interlocked.Increment(ref ChannelAnalyser.SharedCountB);
                }
                else
                {
                    bool frameWriten = false;
                    // Offers the frame to every writer, not just the first one that accepts it.
                    // SharedCountA goes up once per writer that accepts.
                    foreach (ArchiveDataWriter writer in _m_framesWritersStreams)
                    {
                        if (writer.TryWriteAsync(rawFrameWrapper))
                        {
                            _m_lastReceivedFrame = rawFrameWrapper.TimeStamp;
                            // The first accepted frame turns ArchiveRecording on, if the archive
                            // is available, and announces it. The event reads _isArchiveActive,
                            // which is true at that point.
                            if (!ArchiveRecording && ArchiveAvailability.IsAvailable())
                           {  
                                ArchiveRecording = true;
                                _m_eventGenerator.FireNewChannelEvent(new ArchiveRecChangedEvent(_isArchiveActive));
                           }
                            System.Threading.Interlocked.Increment(ref ChannelAnalyser.SharedCountA);
                            frameWriten = true;
                        }
                    }
                    if (frameWriten) return true;
                }
            }
            else
            {
                // A P-frame after a skipped write, counted as skipped.
                System.Threading.Interlocked.Increment(ref ChannelAnalyser.SharedCountB);
            }
        }
        else if (rawFrameWrapper.IsSoundFrame())
        {
            // Sound frames use the same cached session check but no key-frame rules. They also
            // leave _m_lastReceivedFrame unchanged.
            if (TimeUtils.RestartIfTimeOver(ref _m_lastGcCollectMilliseconds, 1000.0))
            {
                _m_lastGcCollectStartWritingResult = _m_archiveWriter.GetCurrentSession().IsEquivalentTo(_m_channelSetting);
            }

            if (_m_lastGcCollectStartWritingResult)
            {
                ChannelAnalyser.SharedStateFlag = true;
                System.Threading.Interlocked.Increment(ref ChannelAnalyser.SharedCountB);
            }
            else
            {
                bool frameWriten = false;
                foreach (ArchiveDataWriter writer in _m_framesWritersStreams)
                {
                    if (writer.TryWriteAsync(rawFrameWrapper))
                    {
                        if (!ArchiveRecording && ArchiveAvailability.IsAvailable())
                       {
                            ArchiveRecording = true;
                            _m_eventGenerator.FireNewChannelEvent(new ArchiveRecChangedEvent(_isArchiveActive));
                       }
                        System.Threading.Interlocked.Increment(ref ChannelAnalyser.SharedCountA);
                        frameWriten = true;
                    }
                }
                if (frameWriten) return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Shares the cached session check with SaveFrame, so a recent frame write can decide this
    /// event too. The asynchronous write result is not checked.
    /// </summary>
    public void SaveEvent(CoreEvent coreEvent)
    {
        if (_m_archiveWriter == null) return;

        if (TimeUtils.RestartIfTimeOver(ref _m_lastGcCollectMilliseconds, 1000.0))
        {
            _m_lastGcCollectStartWritingResult = _m_archiveWriter.GetCurrentSession().IsEquivalentTo(_m_channelSetting);
        }
        if (_m_lastGcCollectStartWritingResult)
        {
            ChannelAnalyser.SharedStateFlag = true;
            System.Threading.Interlocked.Increment(ref ChannelAnalyser.SharedCountB);
            return;
        }

        _m_archiveWriter.WriteEventAsync(coreEvent);
        System.Threading.Interlocked.Increment(ref ChannelAnalyser.SharedCountA);
    }

    /// <summary>
    /// Drains the queue fully. Motion and sound alerts both open the motion window, and no-motion
    /// events set the user-want time. A device no-data event turns recording off.
    /// </summary>
    private void ProcessEventQueue()
    {
        while (EventQueue.HasData)
        {
            CoreEvent coreEvent = EventQueue.Dequeue();

            if (coreEvent.RawEvent is MotionDetectionEvent)
            {
                SetLastMotionTime(((coreEvent.RawEvent as MotionDetectionEvent)).EventTime);
            }
            else if (coreEvent.RawEvent is SoundDetectorAlertEvent)
            {
                SetLastMotionTime(((coreEvent.RawEvent as SoundDetectorAlertEvent)).EventTime);
            }
            else if (coreEvent.RawEvent is NoMotionDetectionEvent)
            {
                SetLastUserWantTime(((coreEvent.RawEvent as NoMotionDetectionEvent)).EventTime);
            }
            else if (coreEvent.RawEvent is DeviceNoDataConnectionEvent && this.ArchiveRecording)
            {
                this.ArchiveRecording = false;
                 _m_eventGenerator.FireNewChannelEvent(new ArchiveRecChangedEvent(this.ArchiveRecording));
            }

            EventDescription eventDescription;
            // Whether an event is stored depends on the plugin event description registered for
            // its type GUID. Types with no description are never saved.
            if (ApplicationHost.PluginHost.EventDescriptions.TryGetValue(coreEvent.RawEvent.GetType().GUID, out eventDescription))
            {
                if (eventDescription.SaveMode != EventSaveMode.DoNotSave)
                {
                    SaveEvent(coreEvent);
                }
            }
        }
    }

    void IChannelProcessor.SetQualityLevel(int level)
    {
        // Forwarded to either NoRateLimit or FramesProducersControlAgent, as chosen in the
        // constructor.
        _framesProducersControlAgent.SetQualityLevel(level);
    }

    void IChannelProcessor.Reset()
    {
        _framesProducersControlAgent.Reset();
    }

    /// <summary>
    /// Sets the record-rate limit flag (IsRunning). Turning it on returns at once. Turning it off
    /// schedules, or pushes back, a one-shot task per initiator that turns it on again. The
    /// interval is added as milliseconds.
    /// </summary>
    void IChannelProcessor.SetEnableArchiveState(RecordInitiatorTypes initiator, bool isLimitArchiveRecordRateEnabled, int intervalSeconds)
    {
        lock (this._m_reclock)
        {
            _m_channelTypeSetting.IsRunning = isLimitArchiveRecordRateEnabled;

            if (isLimitArchiveRecordRateEnabled)
            {
                return;
            }

            ScheduledTask scheduledTask;
            // The first call for an initiator creates the task and adds it to the pool.
            if (!_setRecTempStateInitiators.TryGetValue(initiator, out scheduledTask))
            {
                DateTime endDate = DateTime.UtcNow;
                scheduledTask = new ScheduledOnceOnlyTask(endDate.AddMilliseconds(intervalSeconds))
                {
                    RunEvenAfterTime = true,
                    TaskName = "Switch on enable limit archive record"
                };

                var action = new EnableLimitArchiveRecordRateAction();
                scheduledTask.Actions.Add(action);
                _setRecTempStateInitiators.TryAdd(initiator, scheduledTask);
                _schedulePool.AddTask(scheduledTask);
                return;
            }

            DateTime now = DateTime.Now;
            DateTime schedTime = now.AddMilliseconds(intervalSeconds);

            // The start time is only ever moved later, never earlier. AddTaskIfNeeded puts the
            // task back on the pool if it is not there.
            if (schedTime > scheduledTask.LocalStartDateTime)
            {
                scheduledTask.LocalStartDateTime = schedTime;
            }
            _schedulePool.AddTaskIfNeeded(scheduledTask);
        }
    }

    void IChannelProcessor.StopRecording(RecordInitiatorTypes initiator, bool isArchiveRecord, int intervalSeconds)
    {
        // Passes the arguments on unchanged and requires the state to be persisted.
        SetRecordingState(initiator, isArchiveRecord, intervalSeconds, true);
    }

    public void SetRecordingState(RecordInitiatorTypes initiator, bool isArchiveRecord, int intervalSeconds, bool serverStateChangeRequired)
    {
        {
            lock (this._m_reclock)
            {
                // Ignored while recording is disabled, which includes every channel with no
                // archive writer.
                if (!_m_channelTypeSetting.IsRecordingEnabled)
                {
                    return;
                }

                bool isAlwaysOn = _m_channelTypeSetting.ArchiveMode == ChannelArchiveModes.AlwaysOn;

                // Set for any initiator, so the last call decides the manual request flag that
                // _isMarkedArchiveNeed reads.
                RecordingRequested = isArchiveRecord;

                if (isArchiveRecord)
                {
                    // In AlwaysOn mode, no auto-stop tasks are kept. Otherwise each initiator gets
                    // one DisableRecAction task, and repeated starts only push its start time
                    // later.
                    if (!isAlwaysOn)
                    {
                        lock (_recordInitiators)
                        {
                            if (!_recordInitiators.ContainsKey(initiator))
                            {
                                DateTime endDate = DateTime.UtcNow;
                                var scheduledTask = new ScheduledOnceOnlyTask(endDate.AddMilliseconds(intervalSeconds))
                                {
                                    RunEvenAfterTime = true,
                                    TaskName = Localization.Strings.UnifiedLog.EventDescriptions.AutomaticDisableRecordTaskName
                                };
                                var action = new DisableRecAction(initiator);
                                scheduledTask.Actions.Add(action);
                                _recordInitiators.Add(initiator, scheduledTask);
                                _schedulePool.AddTask(scheduledTask);
                            }
                            else
                            {
                                DateTime now = DateTime.Now;
                                DateTime schedTime = now.AddMilliseconds(intervalSeconds);
                                ScheduledTask scheduledTask = _recordInitiators[initiator];

                                if (schedTime > scheduledTask.LocalStartDateTime)
                                {
                                    scheduledTask.LocalStartDateTime = schedTime;
                                }
                                _schedulePool.AddTaskIfNeeded(scheduledTask);
                            }
                        }
                    }

                    // Recording is flagged on only if the archive is available, and the event
                    // reports that value.
                    ArchiveRecording = ArchiveAvailability.IsAvailable();

                    if (serverStateChangeRequired)
                    {
                        SaveRecordInitiatorsState();
                    }
                    this._m_eventGenerator.FireNewChannelEvent(new ArchiveRecChangedEvent(_isArchiveActive));
                }
                else
                {
                    // Stopping only removes this initiator's task. Recording is flagged off, and
                    // persisted when required, only when no initiators remain. In AlwaysOn mode,
                    // stopping only clears RecordingRequested.
                    if (!isAlwaysOn)
                    {
                        lock (_recordInitiators)
                        {
                            ScheduledTask scheduledTask;
                            if (_recordInitiators.TryGetValue(initiator, out scheduledTask))
                            {
                                _schedulePool.RemoveTask(scheduledTask);
                                _recordInitiators.Remove(initiator);
                                if (_recordInitiators.Count == 0)
                                {
                                    if (serverStateChangeRequired)
                                    {
                                        SaveRecordInitiatorsState();
                                    }

                                    ArchiveRecording = false;
                                    this._m_eventGenerator.FireNewChannelEvent(new ArchiveRecChangedEvent( false));
                                }
                            }
                        }
                    }
                }

                // Only the manual initiator raises a ManualRecChangedEvent, for both start and
                // stop.
                if (initiator == RecordInitiatorTypes.ManualRecInitiator)
                {
                    this._m_eventGenerator.FireNewChannelEvent(new ManualRecChangedEvent(isArchiveRecord, intervalSeconds));
                }
            }
        }
    }

    private void SaveQueuedFramesBefore(DependentFrameQueue queue, DateTime ts)
    {
        // Writes every frame strictly older than ts, in queue order. For a P-frame, each write
        // first empties the parked queue. For a non-P frame, it clears that queue.
        FrameRef queueFrame = queue.Peek();
        while (queueFrame != null && queueFrame.FrameWrapper.TimeStamp < ts)
        {
            SaveVideoFrameWithDependsToArchive(queue.Dequeue());
            queueFrame = queue.Peek();
        }
        // The first frame at or after ts stays on the queue and is not written here.
    }

    private void SaveRecordInitiatorsState()
    {
        try
        {
            try
            {
                // Rebuilds the stored initiator list from scratch. When recording is not
                // requested, the list is saved empty.
                ChannelAnalyserState channelAnalyserState = ServerGateway.GetSaveableState(ServerStateAccess.Write).GetChannelAnalyserState(_m_channelId);
                channelAnalyserState.RecordInitiators.Clear();
                if (RecordingRequested)
                {
                    foreach (KeyValuePair<RecordInitiatorTypes, ScheduledTask> keyValuePair in _recordInitiators) 
                    {
                        channelAnalyserState.RecordInitiators.Add(new Tuple<RecordInitiatorTypes, DateTime>(keyValuePair.Key, keyValuePair.Value.LocalStartDateTime));
                    }
                }
            }
            finally
            {
                // Save runs even if building the state throws. The outer catch logs any exception
                // and does not rethrow it.
                ServerGateway.Save();
            }
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, string.Empty);
        }
    }

    public void ResetQueues()
    {
        // Only the router queues and the detection queue are cleared. The held video and sound
        // frames, the parked queue, SoundFrameQueue and EventQueue are left as they are.
        _m_mediaFrameSaver.ResetQueues();
        FaceDetectionQueue.Clear();
    }
}
