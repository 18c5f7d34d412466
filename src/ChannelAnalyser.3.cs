/*
 * Runs motion analysis for one video channel on background threads and feeds the results into
 * archive recording and channel events. CreateAnalyser builds an instance from the channel
 * definition: it loads the attached analyst plugins, picks and configures a motion detector,
 * derives the decoding rate and archive flags, and wires a ChannelRecorder to the archive writer
 * streams. StartThreads then starts the main analysis loop, plus an optional second analyser
 * thread and an optional indexing thread. The main loop pulls decoded frames from frameSource,
 * detects motion, fires events, hands motion clusters to the recorder and passes frames to the
 * plugins. All loops poll the shared needDispose flag, so setting it through StopAnalysis, Stop,
 * AbortThreads or Dispose ends them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Windows;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;


public partial class ChannelAnalyser : IDisposable, IScheduleChecker
{
    /// <summary>
    /// Static counters shared by every analyser in the process; framesExecutedAnalyse below is also
    /// shared and is incremented with Interlocked because several channel threads update it at
    /// once.
    /// </summary>
    public static volatile bool IsWarmedUp;
    public static int TotalStarts;
    public static int TotalRestarts;
    private string name;
    private Thread thread;
    private Thread secondAnalyserThread;
    private ChannelRecorder analystChannel;
    public ServerChannelBufferContext frameSource;
    private MotionDetector motionDetector;
    private readonly Tracker tracker;
    private readonly IObjectIndexer indexator;
    private Thread indexingThread;
    private readonly NonDelegatedActParams nonDelegatedAct_;
    private readonly ChannelEventHub EventSender;
    /// <summary>
    /// Stop flag polled by the main, second and indexing loops; StartThreads clears it before
    /// starting new threads, and Dispose sets it.
    /// </summary>
    private volatile bool needDispose;
    /// <summary>
    /// Set once a NoMotionDetectionEvent has been sent and cleared on the next motion frame, so one
    /// no-motion event goes out per quiet period rather than one per frame.
    /// </summary>
    private volatile bool postChannelSendFlag_;
    private static int framesExecutedAnalyse;
    private string videoSourceDescription;
    /// <summary>
    /// Number of consecutive polls that returned no frame, capped at 10000 in the loop; it is reset
    /// to zero when a frame arrives and is exposed as IScheduleChecker.RetryCount.
    /// </summary>
    private int missedFramesCount;
    internal const int FrameWaitMs = 100;
    /// <summary>
    /// Pause flag: while set, the main loop sleeps in 300 ms steps instead of reading frames; the
    /// next StartThreads call clears it and returns without touching any thread.
    /// </summary>
    private volatile bool needStoping;
    private readonly MotionStateTracker motionStateTracker;
    private volatile bool isDisposed;

    public IChannelQueues ArchiveEvents { get { return analystChannel.ArchiveEvents; } }
    public IRecordEventHandler Recorder { get { return analystChannel; } }
    public SoundQueue SoundFrameQueue { get { return analystChannel.SoundFrameQueue; } }
    public DataQueue<CoreEvent> EventQueue { get { return analystChannel.EventQueue; } }
    /// <summary>
    /// The second analyser thread exists only when face detection is enabled, so StartThreads and
    /// the stop methods check this before using secondAnalyserThread.
    /// </summary>
    private bool NeedSecondAnalyserThread { get { return settings.IsFaceDetectionEnabled; } }
    public static int FramesExecutedAnalyse { get { return framesExecutedAnalyse; } }
    /// <summary>
    /// True from construction until a stop or dispose sets needDispose, so it also reads true
    /// before StartThreads has been called.
    /// </summary>
    public bool IsRunning { get { return !needDispose; } }

    public readonly Guid InstanceId = Guid.NewGuid();
    public readonly Guid SessionId = Guid.NewGuid();
    /// <summary>
    /// Source id of the latest frame taken for analysis, written by OnUnsavingProcess under
    /// queueFirstFilledLocker_ because other threads may read it.
    /// </summary>
    private Guid queueFirstFilledId_ = Guid.Empty;
    private readonly object queueFirstFilledLocker_ = new object();
    /// <summary>
    /// Hand-off queue from the main loop to the second analyser thread; a frame is enqueued only
    /// for motion frames when face detection is on.
    /// </summary>
    private readonly DataQueue<QueuedFrame> secondAnalyserQueue = new DataQueue<QueuedFrame>(1, false, false);
    private readonly List<VideoAnalyst> videoAnalysts_ = new List<VideoAnalyst>();
    public ChannelSettings settings = new ChannelSettings();
    private IntPtr IntPtrtEventHandle = IntPtr.Zero;
    private readonly LogThrottler logThrottler = new LogThrottler("Status_Analyser", 120000, false);
    private readonly ExternalSyncHelper externalSyncHelper = new ExternalSyncHelper();
    private readonly MotionIdentifier motionIdentifier = new MotionIdentifier();
    public SoundDetector soundDetector = new SoundDetector();

    /// <summary>
    /// Sets up only event sending, the motion state tracker and the plugin dispatcher; detector,
    /// recorder, settings and plugins are filled in by CreateAnalyser, which passes null for
    /// tracker.
    /// </summary>
    public ChannelAnalyser(SecChannel chDef
        , string name
        , Tracker tracker
        , IObjectIndexer indexator
        , ServerEventReceiver serverEventReceiver)
    {
        this.tracker = tracker;
        this.indexator = indexator;
        EventSender = new ChannelEventHub(serverEventReceiver, chDef.Id);
        this.name = name;
        motionStateTracker = new MotionStateTracker(chDef.MotionStartEndEventEnabled);
        nonDelegatedAct_ = new NonDelegatedActParams();
    } //End constructor

    /// <summary>
    /// Finalizer falls back on Dispose, which sets isDisposed and suppresses finalization, so a
    /// disposed instance is not cleaned up twice; exceptions are logged because a finalizer must
    /// not throw.
    /// </summary>
    ~ChannelAnalyser()
    {
        try
        {
            Dispose();
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "");
        }
    }

    /// <summary> Возвращает true, если текущая дата и время в UTC попадают в интервал архивирования расписанием.
    /// Иначе - false.</summary>
    private bool IsSheduled(DateTime utcTime, SelectedStatus status)
    {
        // True only in BySchedule mode: with a week schedule the local time of utcTime must be
        // inside an interval of the requested status; without a schedule only the Always status
        // counts. Example: ArchiveMode AlwaysOn gives false whatever the schedule.
        return settings.ArchiveMode == ChannelArchiveModes.BySchedule && 
            (settings.ArchiveSheduleWeekIntervals != null && settings.ArchiveSheduleWeekIntervals.IsInside(utcTime.ToLocalTime(), status)||
            (settings.ArchiveSheduleWeekIntervals == null && status == SelectedStatus.Always));
    }
    /// <summary>
    /// Explicit implementation lets the recorder, which receives this analyser as an
    /// IScheduleChecker in CreateAnalyser, query the schedule and the missed-frame count without
    /// widening the public surface.
    /// </summary>
    int IScheduleChecker.RetryCount { get { return missedFramesCount; } }
    bool IScheduleChecker.IsSheduled(DateTime utcTime, SelectedStatus status)
    {
        return IsSheduled(utcTime, status);
    }

    /// <summary>
    /// Runs on the analysis thread when its loop ends: clears BeforeSpan on the recorder and then
    /// disposes the whole analyser, so nothing can be used after this returns.
    /// </summary>
    private void OnSaveArchiveChannels()
    {
        analystChannel.BeforeSpan = false;
        Dispose();
    } // End OnSaveArchiveChannels

    /// <summary>
    /// Indexator path for one motion frame. The detector's map and image go through
    /// CreateArchiveRecords first; the indexator then runs on them and, when it returns a map, a
    /// second pass records its objects against the reduced image. Purposes are then refined, and
    /// every object that got a description is broadcast as a MotionObjectClustersEvent.
    /// </summary>
    private void Archive_FrameAnalysed(MotionEventContext context, IRawFrame rawFrame, MotionMap motionMap)
    {
        // A separate MotionMap instance goes to refinement and the indexator, while the detector's
        // map stays attached to the frame for later steps.
        MotionMap motionMap2Encoder = new MotionMap(motionMap);
        ImageData frames4Encoder = rawFrame.GetImageData();

        CreateArchiveRecords(context, motionMap2Encoder, frames4Encoder);

        //индексируем файлы
        ImageData smallImageData;
        // The indexator may return null, meaning it has no extra objects for this frame;
        // smallImageData is only used when a map came back.
        MotionMap indexatorMotionMap = indexator.Execute(frames4Encoder, motionMap2Encoder, out smallImageData);
        if (indexatorMotionMap != null)
        {
            CreateArchiveRecords(context, indexatorMotionMap, smallImageData);
        }//конец индексации
        assignPurposeCollectedfdIndexatorObjects(context);
        foreach (MotionObjectEntry motionObj in context.MotionObjects)
        {
            if (motionObj.Description != null)
            {
                EventSender.FireNewChannelEvent(new MotionObjectClustersEvent(rawFrame.Id, ((IDecodedFrame)rawFrame).TimeStamp,
                    motionObj.Description.SerializeToBytes(), motionObj.Response));
            }
        }
    }// End Archive_FrameAnalysed

    /// <summary>
    /// Refines the motion map with the indexator and adds a MotionObjectEntry to the context for
    /// each motion object that has an indexed description. Objects without a description are
    /// skipped silently; a description without an Index is logged as an error. An exception ends
    /// the pass after logging, so objects added before it stay in the context.
    /// </summary>
    private void CreateArchiveRecords(MotionEventContext context
        , MotionMap motionMap, ImageData frames4Encoder)
    {
        try
        {
            // All three server flags are passed as false to RefineMotionMap.
            ServerFlags equalStatuses = new ServerFlags{IsEnabledA = false
                , IsEnabledB = false, IsEnabledC = false};
            // A synthesized background is requested only for a SearchMotionDetector, and
            // GetSyntezBackground returns null unless the detector is also an McMotionDetector.
            var syntezBackground = (motionDetector is SearchMotionDetector)
                ? GetSyntezBackground() : null;
            indexator.RefineMotionMap(frames4Encoder, motionMap, syntezBackground, equalStatuses);
                // The object count is read after refinement, so objects added or removed by
                // RefineMotionMap are reflected; i is kept as AnalysisMotionObjectIndex so the
                // entry can be matched back to its position in RelatedMotionMap.
                int nMotionObjects = motionMap.motionObjects.Count;
                for (int i = 0; i < nMotionObjects; i++)
                {
                    Rect motionObjectResponse = motionMap.motionObjects[i].GetRelativeResponse();
                    var fdIndexator = (ObjectDescription)motionMap.motionObjects[i].ObjectDescription;
                    if (fdIndexator != null)
                    {
                        FrameTimeCode indexRecordNumber = fdIndexator.Index;
                        if (indexRecordNumber != null)
                        {
                            var mo = new MotionObjectEntry(
                                motionObjectResponse, motionMap.motionObjects[i].id)
                            {
                                RelatedMotionMap = motionMap
                                , AnalysisMotionObjectIndex = i, Description = indexRecordNumber
                            };
                            context.AddMotionObject(mo);
                        }
                        else
                            LogHost.LogErrorMessage("Результаты работы индексатора некорректны.");
                    }// if (fdIndexator != null)
                }// End for (i = 0; i < nmotionObjects; i++)
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "aneieirosados");
        }
    }// End CreateArchiveRecords

    /// <summary>
    /// Tells the indexator the final purpose of each described object, keyed by its description,
    /// object id, frame and source; runs after both CreateArchiveRecords passes so objects from the
    /// indexator's own map are included.
    /// </summary>
    private void assignPurposeCollectedfdIndexatorObjects(MotionEventContext context)
    {
        foreach (MotionObjectEntry motionObj in context.MotionObjects)
        {
            if (motionObj.Description != null)
            {
                indexator.SetRefinedPurposeByMoHandle(motionObj.Description,
                    motionObj.ObjectId, context.FrameId, context.SourceId);
            }
        }
    } // End assignPurposeCollectedfdIndexatorObjects

    /// <summary>
    /// Runs on the indexing thread started by StartThreads when the indexator is needed. It polls
    /// the indexator for finished index batches, sleeping 20 ms when none is ready, and stops once
    /// needDispose is set.
    /// </summary>
    private void indexingLoop()
    {
        Guid frameId = Guid.Empty;
        DateTime timeStamp = DateTime.MinValue;
        // The list and frame fields are passed by ref, so the indexator can refill or replace them
        // on every call instead of a new list per poll.
        List<int> indexes = new List<int>();
        while (!needDispose)
        {
            Guid sourceId = default(Guid);
            if (!indexator.TryGetIndexes(ref indexes, ref frameId, ref timeStamp, ref sourceId))
            {
                Thread.Sleep(20);
            }
            else
            {
                IndexBatch batch = new IndexBatch(frameId, indexes, sourceId, timeStamp);
                updateSearchTreeForWMFfvm(batch);
            }
        }
    } // End indexingLoop

    private void updateSearchTreeForWMFfvm(IndexBatch batch)
    {
        // Writes one MotionObjectIndexesEvent per index through the recorder, each tagged with the
        // batch's frame, time and source; a batch with a null index list writes nothing.
        if(batch.Indexes != null) foreach (int indexRecordNumber in batch.Indexes)
        {
            var eventObjForSearch = new MotionObjectIndexesEvent(batch.FrameId, null, 
                batch.TimeStamp, indexRecordNumber);
            // The event is wrapped as a channel event with an Empty system initiator and the
            // default category before it is saved.
            var extEvent2 = CoreEvent.CreateChannelEvent(batch.SourceId, eventObjForSearch, 
                SystemInitiatorFactory.GetInitiator(SystemInitiatorTypes.Empty), default(EventCategories));
            analystChannel.SaveEvent(extEvent2);
        }
    } // updateSearchTreeForWMFfvm

    /// <summary>
    /// Called for every frame that passes the timestamp and type checks, before any motion work, so
    /// queueFirstFilledId_ always holds the source of the most recent analysed frame.
    /// </summary>
    private void OnUnsavingProcess(IRawFrame decodedImage)
    {
        Guid newEqualId = ((IDecodedFrame)decodedImage).SourceId;
        lock (queueFirstFilledLocker_)
        {
            queueFirstFilledId_ = newEqualId;
        }
    } // End OnUnsavingProcess

    /// <summary> Поток анализа канала.
    /// Вариант функции потока, когда включен архив.</summary>
    private void executeAnalysingThreadWithArchive()
    {
        try
        {
            // BeforeSpan is reset and announced once as the thread starts, so clients see the
            // recorder state before any frame is processed.
            analystChannel.BeforeSpan = false;
            EventSender.FireNewChannelEvent(new ArchiveRecChangedEvent(analystChannel.BeforeSpan));

            while (!needDispose)
            {
                IDecodedFrame analysedFrame = null;
                try
                {
                    if (needStoping)
                    {
                        Thread.Sleep(300);
                        continue;
                    }

                    // The recorder updates its flags and saving state on every pass, even when no
                    // frame arrives, so timeouts keep running while the source is idle.
                    analystChannel.ProcessingFlags();
                    analystChannel.IsSavingProcess_Analysis();

                    // Move blocks for at most FrameWaitMs (100 ms) waiting for a frame; without a
                    // source the loop just sleeps that long, so needDispose and needStoping are
                    // checked about ten times a second either way.
                    if (frameSource != null)
                        analysedFrame = frameSource.Move(FrameWaitMs);//ждем пока заполнится очередь
                    else
                    {
                        Thread.Sleep(FrameWaitMs); //ждем пока заполнится очередь
                    }
                    //если кто-то хочет закрыть файл, то мы его закрываем
                    if (needDispose)
                    {
                        OnSaveArchiveChannels();
                        return;
                    }

                    // Sound checks run every pass, with or without a video frame: an alert event
                    // fires when the level passes SoundDetectorLevel, and a result event carrying
                    // the threshold and current level fires when the level changed or an alert was
                    // raised.
                    if (settings.UseSoundDetector)
                    {
                        bool alertFired = false;
                        if (soundDetector.IsAlert(settings.SoundDetectorLevel))
                        {
                            EventSender.FireNewChannelEvent(new SoundDetectorAlertEvent());
                            alertFired = true;
                        }
                        if (soundDetector.CheckSoundChanging() || alertFired)
                            EventSender.FireNewChannelEvent(new SoundDetectorResultEvent(
                                new SoundDetectorData { DetectLevel = settings.SoundDetectorLevel, Level = soundDetector.CurAudioLevel}));
                    }
                    // Checked every pass so external sync initiators are updated even when no
                    // frame arrives.
                    externalSyncHelper.CheckActiveInitiators();

                    if (analysedFrame != null)
                    {
                        missedFramesCount = 0;
                        // A frame with a timestamp at or before MinValidDate is skipped. The
                        // finally block still disposes the frame.
                        if (analysedFrame.TimeStamp <= AppHelpers.MinValidDate)
                        {
                            continue;
                        }
                        // Frames that are not raw video, such as other decoded frame kinds, are
                        // skipped; the cast to IDecodedFrame2 may yield null, which later only
                        // disables the face-detection hand-off.
                        IRawFrame videoFrame = analysedFrame as IRawFrame;
                        if (videoFrame == null)
                            continue;
                        IDecodedFrame2 decodedImage2VideoFrame = analysedFrame as IDecodedFrame2;
                        OnUnsavingProcess(videoFrame);
                        logThrottler.LogThrottled("FrameAnalysed", $"srcId={analysedFrame.SourceId}, encFormat={analysedFrame.EncodingFormat}, camDescr={videoSourceDescription}", false);
                        // Counts frames that reached analysis, across all channels, before any
                        // motion detection runs.
                        Interlocked.Increment(ref framesExecutedAnalyse);

                        // IsMotionDetectoEnabled and PrMotionDetect are both set from the same
                        // expression in CreateAnalyser, so for analysers built there the inner
                        // check always matches this one.
                        if (settings.IsMotionDetectoEnabled)
                        {
                            MotionMap motionMap = null;

                            if (settings.PrMotionDetect)
                            {
                                // The McMotionDetector path can work on partly decoded frames when
                                // optimized decoding is on and the encoding allows it; the flag is
                                // set again on every frame because the encoding format may change
                                // between frames.
                                if (motionDetector is McMotionDetector)
                                {
                                    bool usePartlyDecoding = settings.UseOptymizedDecoding && IdentityMatcher.IsPartlyDecodable(analysedFrame.EncodingFormat);
                                    McMotionDetector dec = motionDetector as McMotionDetector;
                                    dec.UsePartlyDecoding = usePartlyDecoding;
                                    motionMap = dec.Detect(videoFrame);
                                }
                                else
                                {
                                    // Other detectors take the frame's pixel buffer directly,
                                    // along with a depth value derived from the frame width by
                                    // MathAdd.CorrectCoef.
                                    int detectDepth = MathAdd.CorrectCoef(videoFrame.Width, 24);
                                    motionMap = motionDetector.Detect(videoFrame.Width, videoFrame.Height
                                        , 0, detectDepth, videoFrame.GetPixelData(), analysedFrame.TimeStamp);
                                }

                                // A null map or a map without motion is handled as a no-motion
                                // frame in the else branch below.
                                if (motionMap != null  && motionMap.MotionExists)
                                {
                                    analystChannel.OnMotionDetected(analysedFrame.TimeStamp);
                                    // Cleared so the next frame without motion sends exactly one
                                    // NoMotionDetectionEvent.
                                    postChannelSendFlag_ = false;

                                    // The markers are computed with the channel's zones and feed
                                    // both the object identifier and the motion state tracker
                                    // before the event id is taken, so the event below uses the
                                    // state from this frame.
                                    FrameMarker[] mdObjColorMaps = MotionFrameHelper.GetMotionMarkers(motionMap, settings.ModeZones);
                                    motionIdentifier.CalcEtherealMotionObjects(mdObjColorMaps);
                                    motionStateTracker.OnMotion(mdObjColorMaps);

                                    Guid motionDetEventId = motionIdentifier.GetNewEventId();
                                    EventSender.FireNewChannelEvent(new MotionDetectionEvent(videoFrame.Id, analysedFrame.TimeStamp,
                                        MotionFrameHelper.GetColorMap(motionMap), MotionFrameHelper.GetMotionObjectNetMap(motionMap),
                                        MotionFrameHelper.GetColorBoundedMotionObjectNetMap(motionMap), motionMap.Width, motionMap.Height
                                        , motionMap.ColorMap, motionDetEventId));

                                    // Tracker may replace motionMap through the ref parameter, so
                                    // the context and objects built below use the tracked map;
                                    // CreateAnalyser passes null for tracker, which skips this
                                    // step.
                                    if (tracker != null)
                                    {
                                        tracker.Process(videoFrame.Width, videoFrame.Height
                                            , 0, MathAdd.CorrectCoef(videoFrame.Width, 24), videoFrame.GetPixelData(), analysedFrame.TimeStamp, ref motionMap);
                                    }
                                    analystChannel.IsSavingProcess_Analysis();
                                    // One context collects all motion objects of this frame; which
                                    // branch fills it decides whether objects carry indexed
                                    // descriptions.
                                    var mmColl = new MotionEventContext(videoFrame.Id, analysedFrame.TimeStamp, 
                                        analysedFrame.SourceId);

                                    // With the indexator, objects come from CreateArchiveRecords
                                    // and carry descriptions; with only interactive search, every
                                    // motion object is added without a description; with neither,
                                    // the context stays empty and no cluster is recorded.
                                    if (settings.IsNeedIndexator)
                                    {
                                        Archive_FrameAnalysed(mmColl, videoFrame, motionMap);
                                    }
                                    else if (settings.IsInteractiveSearchEnabled)
                                    {
                                        int objLen = motionMap.motionObjects.Count;
                                        for (int i = 0; i < objLen; i++)
                                        {
                                            var mo = new MotionObjectEntry(motionMap.motionObjects[i].GetRelativeResponse(),
                                                motionMap.motionObjects[i].id)
                                            {
                                                RelatedMotionMap = motionMap,
                                                AnalysisMotionObjectIndex = i
                                            };
                                            mmColl.AddMotionObject(mo);
                                        }
                                    }
                                    // A cluster is recorded only when archiving is on, the context
                                    // has objects, and at least one holds: recording already
                                    // active, AlwaysOn or MDandManual mode, or the frame time
                                    // falls inside a schedule interval marked Always or
                                    // ByDetection.
                                    if (settings.ArchiveEnabled && mmColl.MotionObjects != null && mmColl.MotionObjects.Count > 0)
                                        if (
                                            analystChannel.IsRecordingActive ||
                                            settings.ArchiveMode == ChannelArchiveModes.AlwaysOn ||
                                            settings.ArchiveMode == ChannelArchiveModes.MDandManual ||
                                            IsSheduled(analysedFrame.TimeStamp, SelectedStatus.Always) ||
                                            IsSheduled(analysedFrame.TimeStamp, SelectedStatus.ByDetection))
                                            analystChannel.AddMotionMapCluster(mmColl);

                                    // The second analyser thread gets the raw image bytes, size,
                                    // image info, the motion map and a separate context for the
                                    // same frame; nothing is queued when the frame is not an
                                    // IDecodedFrame2.
                                    if (settings.IsFaceDetectionEnabled && decodedImage2VideoFrame != null)
                                    {
                                        secondAnalyserQueue.Enqueue(new QueuedFrame(decodedImage2VideoFrame.RawData,
                                            ((IVideoFrame)decodedImage2VideoFrame).Width, ((IVideoFrame)decodedImage2VideoFrame).Height,
                                            ((IVideoFrame)decodedImage2VideoFrame).ImageInfo, motionMap, 
                                            new MotionEventContext(
                                                videoFrame.Id
                                                , analysedFrame.TimeStamp
                                                , analysedFrame.SourceId)));
                                    }
                                }
                                else
                                {
                                    // The state tracker and the recorder hear about every quiet
                                    // frame, while the NoMotionDetectionEvent is limited by
                                    // postChannelSendFlag_ to one per quiet period.
                                    motionStateTracker.OnNoMotion(analysedFrame.TimeStamp);
                                    analystChannel.OnNoMotionDetected(analysedFrame.TimeStamp);
                                    if (!postChannelSendFlag_)
                                    {
                                        EventSender.FireNewChannelEvent(new NoMotionDetectionEvent(
                                                             videoFrame.Id
                                                             , analysedFrame.TimeStamp));
                                        postChannelSendFlag_ = true;
                                    }
                                }// else if (motionMap != null && motionMap.MotionExists)

                                // Motion start and end events collected by the state tracker are
                                // sent after both branches, on every detected frame.
                                foreach (var rawEvent in motionStateTracker.GetMotionEvents())
                                    EventSender.FireNewChannelEvent(rawEvent);
                            }// End if (settings.PrMotionDetect)

                            // Plugins run whenever motion detection is enabled, even when
                            // PrMotionDetect is off and motionMap is still null.
                            if (videoFrame != null)
                                ProcessAnalysts(videoFrame, decodedImage2VideoFrame, motionMap);
                        }
                    }
                    else
                    {
                        // The cap keeps the counter bounded during long gaps in the feed.
                        if (missedFramesCount < 10000)
                            missedFramesCount++;
                    }
                }
                catch (OutOfMemoryException ex)
                {
                    // Running out of memory during analysis is logged, recorded as a server
                    // problem, and the process exits with code 1.
                    LogHost.LogException(ex, "Сбрасываем сервер.");
                    AppHelpers.LogProblem(ServerProblems.OutOfMemory);
                    AppHelpers.CollectAndExit(1);
                }
                catch (ThreadAbortException){ Thread.ResetAbort(); needDispose = true; } // Поток был прерван. Нормальная ситуация.
                catch (Exception ex) { LogHost.LogException(ex, "Ошибка в системе анализа"); }
                finally
                {
                    // Every fetched frame is disposed here, including frames skipped by continue
                    // or left behind when the thread returns early.
                    if (analysedFrame != null)
                        ((IDisposable)analysedFrame).Dispose();
                }
            } // End while

            // Normal loop exit: recording stops, pending sound and event queues are dropped, and
            // the analyser is disposed through OnSaveArchiveChannels.
            analystChannel.StopRecording();
            SoundFrameQueue.Clear();
            EventQueue.Clear();

            OnSaveArchiveChannels();
        }
        catch (ThreadAbortException)
        {} // Поток был прерван. Нормальная ситуация.
        catch (OutOfMemoryException ex)
        {
            LogHost.LogException(ex, "Сбрасываем сервер.");
            AppHelpers.LogProblem(ServerProblems.OutOfMemory);
            AppHelpers.CollectAndExit(1);
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "anmain");
        }
    } // End executeAnalysingThreadWithArchive

    /// <summary>
    /// Hands the frame, its optional decoded form and the motion map to the plugin dispatcher; the
    /// search detector is passed when the active detector is one, otherwise null.
    /// </summary>
    private void ProcessAnalysts(IRawFrame rawFrame, IDecodedFrame2 decodedFrame2, MotionMap motionMap)
    {
        if (videoAnalysts_.Count == 0)
            return;
        SearchMotionDetector searchDetector = motionDetector as SearchMotionDetector;
        nonDelegatedAct_.ProcessFrame(rawFrame, decodedFrame2, motionMap, searchDetector);
    } // End ProcessAnalysts

    /// <summary>
    /// Returns null for every detector that is not an McMotionDetector.
    /// </summary>
    private BackgroundImage GetSyntezBackground()
    {
        McMotionDetector mcDetector = motionDetector as McMotionDetector;
        if (mcDetector == null)
            return null;
        return mcDetector.GetSyntezBackground();
    } // End GetSyntezBackground

    /// <summary>
    /// Sends a command to the first attached analyst whose runtime type GUID equals analystId and
    /// returns its reply; it returns null when no analyst matches or the command throws, and the
    /// error is logged.
    /// </summary>
    public object ExecuteAnalystCommand(int commandType, Guid analystId, object command)
    {
        try
        {
            foreach (VideoAnalyst va in videoAnalysts_)
            {
                if (va.GetType().GUID == analystId)
                    return va.ProcessCommand(command);
            }
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, string.Empty);
        }
        return null;
    } // End ExecuteAnalystCommand

    /// <summary> Запускает поток анализа системой детектирования движения.</summary>
    public void StartThreads()
    {
        // Acts as a resume after Pause: the existing threads are still running, so only the pause
        // flag is cleared.
        if (needStoping)
        {
            needStoping = false;
            return;
        }

        bool isStillRunning = false;
        // A live thread that is being stopped gets up to 5 seconds (10 for the second thread) to
        // finish before new ones replace it; a live thread that is not being stopped means
        // analysis is already running, so nothing new is started.
        if (thread != null && thread.IsAlive)
        {
            if (needDispose)
            {
                if (!thread.Join(5000))
                    LogHost.LogErrorMessage("Не дождались остановки потока аналайзера. 84yra9iw83hr.");
            }
            else
                isStillRunning = true;
        }
        if (NeedSecondAnalyserThread && secondAnalyserThread != null && secondAnalyserThread.IsAlive)
        {
            if (needDispose)
            {
                if (!secondAnalyserThread.Join(10000))
                    LogHost.LogErrorMessage("Не дождались остановки второго потока аналайзера. 8476yra9iw83hr.");
            }
            else
                isStillRunning = true;
        }
        if (isStillRunning)
            return;

        thread = new Thread(executeAnalysingThreadWithArchive, AppHelpers.ThreadStackSize)
            { Name = $"ChannelAnalyzer {name}", IsBackground = true };
        // needDispose must be cleared before the threads start, otherwise their loops would see
        // the old stop request and exit at once.
        needDispose = false;
        if (NeedSecondAnalyserThread)
        {
            secondAnalyserThread = new Thread(secondAnalyserLoopTheading, AppHelpers.ThreadStackSize) { Name = $"ChannelAnalyzer Second {name}", IsBackground = true };
            secondAnalyserThread.Start();
        }
        thread.Start();

        // The indexing thread is unnamed and is started fresh on each full start; it ends on the
        // same needDispose flag as the analysis threads.
        if (settings.IsNeedIndexator)
        {
            indexingThread = new Thread(indexingLoop) { IsBackground = true };
            indexingThread.Start();
        }
    }// End StartThreads

    public void Pause()
    {
        needStoping = true;
    }

    public void StopAnalysis()
    {
        needDispose = true;
    }

    /// <summary>
    /// Aborts the analysis threads and waits up to 5 seconds for the main one and 10 for the
    /// second. It returns true when they ended or a stop was already requested, false on timeout or
    /// any exception. The fields are cleared and needDispose set only after a successful join.
    /// </summary>
    public bool AbortThreads()
    {
        try
        {
            if (needDispose)
                return true;
            AppHelpers.AbortThread(thread);
            if (NeedSecondAnalyserThread)
                AppHelpers.AbortThread(secondAnalyserThread);
            if (thread.Join(5000))
            {
                if (!NeedSecondAnalyserThread || secondAnalyserThread.Join(10000))
                {
                    thread = null;
                    secondAnalyserThread = null;
                    needDispose = true;
                    return true;
                }
            }
        }
        catch (Exception)
        {
        }
        return false;
    } // End AbortThreads

    /// <summary>
    /// Requests a stop and waits up to timeout ms for the main thread, then the second thread. It
    /// returns false only when a join timed out. It returns true when no main thread was alive, and
    /// also when an exception was swallowed.
    /// </summary>
    public bool Stop(int timeout)
    {
        try
        {
            needDispose = true;
            if (thread != null && thread.IsAlive)
            {
                if (!thread.Join(timeout))
                {
                    LogHost.LogErrorMessage("Не удалось завершить поток ChannelAnalyser за указанное время. Поток завис.");
                    return false;
                }
                if (NeedSecondAnalyserThread && secondAnalyserThread != null && secondAnalyserThread.IsAlive
                    && !secondAnalyserThread.Join(timeout))
                {
                    LogHost.LogErrorMessage("Не удалось завершить второй поток ChannelAnalyser за указанное время. Поток завис.");
                    return false;
                }
                return true;
            }
        }
        catch (Exception)
        {
        }
        return true;
    } // End Stop

    /// <summary>
    /// Shapes the decoding subscription for a channel's settings. Frames are decoded small unless
    /// the tracker, face detection or indexator need the full image. Optimized decoding runs at a
    /// fixed 3.5 fps, with only I-frames or optimized skipping; otherwise the channel's AnalyzeTemp
    /// sets the rate.
    /// </summary>
    public static void ApplyDecoderSettings(DecodingSubscriptionInfo info, ChannelSettings channelSettings)
    {
        info.DecodingParams.DisableReinitializeDecoder = true;
        if (!NeedFullImage(channelSettings))
            info.DecodingParams.VideoRequiredType = VideoRequiredTypes.SmallImage;
        if (channelSettings.UseOptymizedDecoding)
        {
            info.DecodingParams.VideoRequiredFramesSkippingMode = channelSettings.UseOnlyIFrame
                ? VideoRequiredFramesSkippingModes.OnlyIFrames
                : VideoRequiredFramesSkippingModes.Optimized;
            info.DecodingParams.DecodingFps = 3.5;
        }
        else
            info.DecodingParams.DecodingFps = channelSettings.AnalyzeTemp;
        // Partial decoding of H.264 and MPEG-4 is turned off whenever optimized decoding is off or
        // the indexator is in use, even if optimized decoding is on.
        if (!channelSettings.UseOptymizedDecoding || channelSettings.IsNeedIndexator)
            info.DecodingParams.DisablePartlyDecodeForH264AndMpeg4 = true;
        if (channelSettings.NeedAccurateDecodingFPS)
            info.DecodingParams.UseAccurateDecodingFps = true;
        if (channelSettings.IsNeedIndexator && channelSettings.IsInteractiveSearchEnabled)
            info.DecodingParams.IsUseFFmpegAlternativeDecoding = true;
    } // End ApplyDecoderSettings

    /// <summary>
    /// Full-size frames are needed when any consumer reads pixels beyond the motion detector: the
    /// software tracker, face detection or the indexator.
    /// </summary>
    private static bool NeedFullImage(ChannelSettings channelSettings)
    {
        return channelSettings.IsNeedSoftwareTracker || channelSettings.IsFaceDetectionEnabled || channelSettings.IsNeedIndexator;
    }

    /// <summary>
    /// Builds and fully configures an analyser for one channel. Plugins load first, because they
    /// may replace the motion detector and affect decoding and rate settings. Detector setup,
    /// channel settings, the analysis rate, the archive streams and the recorder follow. Saved
    /// recording initiators are restored last. Threads are not started here.
    /// </summary>
    public static ChannelAnalyser CreateAnalyser(
        SecChannel chDef
        , ChannelAnalyserState savedState
        , IEventWriter archiveWriter
        , IArchiveSynchronizerFactory archiveSynchronizing
        , ServerEventReceiver er
        , bool isReserved
        , IReplicationArchiveProvider replicationArchiveProvider
        )
    {
        IObjectIndexer indexator = ApplicationHost.Host.CreateIndexator();
        var delegatedAnalys = false;
        ChannelAnalyser ca = new ChannelAnalyser(chDef,
                "Система анализа", null
                , indexator, er)
            { videoSourceDescription = string.Format("{0} {1}", chDef.Ip, chDef.DevModelName) };

        IArchiveEventsReader archiveEventsReader = null;
        // An archive events reader is handed to plugins only while a report is pending; otherwise
        // they get null.
        if (AppHelpers.IsReportPending) archiveEventsReader = ClientFacade.GetArchiveEventsReader();

        // Starts at MaxValue meaning no plugin asked for a maximum frame gap; the loop keeps the
        // smallest MaxTimeBetweenFrames over all loaded analysts.
        var timeSpan = TimeSpan.MaxValue;
        var needFullDecoding = false;

        // Plugins are loaded only on a non-reserved channel with software motion detection and
        // when the configurator is not running; otherwise the analyst list stays empty.
        if (!isReserved && chDef.IsMotionDetectorEnabled && !chDef.IsCamMDEnabled 
            && !AppHelpers.IsConfiguratorRunning)
        {
            var processedAnalystId = new List<Guid>();
            foreach (var analystId in chDef.AttachedAnalysts)
            {
                // An analyst id listed twice on the channel is loaded once.
                if (processedAnalystId.Contains(analystId))
                    continue;
                else
                    processedAnalystId.Add(analystId);

                try
                {
                    if (!ApplicationHost.Host.Plugins.ContainsKey(analystId))
                    {
                        LogHost.LogErrorMessage(string.Format("На канале {0}, id = {1} не удалось загрузить аналитик id = {2}",
                            chDef.Name, chDef.Id, analystId));
                        continue;
                    }

                    // A plugin type that is not a VideoAnalyst gives null here, and the
                    // NullReferenceException on the next line is caught and logged, skipping that
                    // plugin.
                    var va = Activator.CreateInstance(ApplicationHost.Host.Plugins[analystId].PluginType) as VideoAnalyst;
                    // Events raised by the plugin go through this analyser's event hub tagged with
                    // the plugin's id; the closure captures ca and analystId for the plugin's
                    // lifetime.
                    va.GenerateEvent = delegate (RawEvent extEvent, bool isAlarm)
                    { ca.EventSender.OnAnalystEvent(extEvent, isAlarm, analystId);  };
                    PluginSettings pluginSettings;
                    pluginSettings.channelSpecificSettings = null;
                    pluginSettings.generalSettings = null;
                    try
                    {
                        // Channel-specific settings come from the channel definition and general
                        // settings from the client config; if deserialization throws, the plugin
                        // is still initialized with whatever was read, possibly both null.
                        byte[] data;
                        if (chDef.AnalystsSettings.TryGetValue(analystId, out data) && data != null)
                            pluginSettings.channelSpecificSettings = AppHelpers.DeserializeFromBytes(data);

                        if (ClientFacade.Config != null && ClientFacade.Config.PluginSettings.TryGetValue(analystId, out data)
                            && data != null)
                            pluginSettings.generalSettings = AppHelpers.DeserializeFromBytes(data);
                    }
                    catch (Exception ex)
                    {
                        LogHost.LogException(ex, "");
                    }
                    var mdZones = new List<MDZone>();
                    if (chDef.Zones != null)
                        foreach (var zone in chDef.Zones)
                        mdZones.Add(new MDZone(zone.Map, 10.0f, zone.MinObjWidth, zone.MinObjHeight, zone.ZoneId));
                    // Lets a plugin swap the analyser's motion detector, which is why the default
                    // detector below is only created when none was set.
                    va.ReplaceMotionDetector = newMd => ca.motionDetector = newMd;
                    va.Initialize( chDef.Id, archiveEventsReader
                        , new PluginEnvironment
                        {
                            channelSettings = new AnalystEnvironment()
                            {
                                mdZones = mdZones
                                , perspectiveSettings = chDef.PerspectiveSettings
                            }
                            , pluginSettings = pluginSettings
                        });
                    ca.videoAnalysts_.Add(va);

                    // A single analyst that cannot use partly decoded frames forces full decoding,
                    // which later feeds IsNeedSoftwareTracker.
                    if (!va.SupportsPartlyDecodedFrames) needFullDecoding = true;

                    // IsFaceTrack is set when any attached analyst is the face-tracking one.
                    if (analystId == Guid.Parse("3FD6A594-8795-44F9-B1E1-8D53112E518C"))
                        ca.settings.IsFaceTrack = true;

                    // These two identifiers switch channel behaviour: the first marks the channel
                    // to save face images, the second marks delegated analysis, which later
                    // disables move borders on the detector.
                    if (analystId == Guid.Parse("A20F7DEA-F95E-4259-854D-85A2CC3D63D2"))
                        ca.settings.IsSaveFaceImage = true;
                    if (analystId == Guid.Parse("AFB97843-1E21-432D-92D7-B7A8E271B321"))
                        delegatedAnalys = true;

                    if(va.MaxTimeBetweenFrames<timeSpan)
                        timeSpan = va.MaxTimeBetweenFrames;
                }
                catch (Exception ex)
                {
                    LogHost.LogException(ex, string.Empty);
                }
            }

            ca.nonDelegatedAct_.SetVideoAnalysts(ca.videoAnalysts_);
            // One analysis thread is counted for this analyser's own loop on top of the plugin
            // dispatcher's threads.
            ca.settings.AnalysisThreadsCount = ca.nonDelegatedAct_.GetThreadsCount() + 1;
        }

        // The indexator is wanted only on a non-reserved channel without camera-side detection; it
        // is later also gated on software motion detection.
        bool needIndexator = !isReserved && chDef.IsIndexatorEnabled && !chDef.IsCamMDEnabled;
        //VMD
        if (ca.motionDetector == null)
        {
            ca.motionDetector = new DefaultMotionDetector();
        }

        if (needIndexator)
        {
            var indexSettings = new IndexSettings
            {
                ChannelId = chDef.Id,
                MinIxObjWidth = chDef.MinIxObjWidth,
                MaxIxObjWidth = chDef.MaxIxObjWidth,
                MinIxObjHeight = chDef.MinIxObjHeight,
                MaxIxObjHeight = chDef.MaxIxObjHeight,
                MixtureDistributionEnable = chDef.MixtureDistributionEnable,
                Perspective = chDef.PerspectiveEnable
                    ? new PerspectiveCalibration(chDef.PerspectiveSettings) : null,
                CameraPosition = CamerasPositions.BigRoomHorizontal
            };
            indexator.SetIndexatorMotionDetector(indexSettings);
        }

        // McMotionDetector runs full analysis at 10 fps when indexing or face detection is on, and
        // at 5 fps otherwise; interactive search also turns on shadow detection.
        if (ca.motionDetector.IsMcMotionDetector)
        {
            if (chDef.IsIndexatorEnabled || chDef.IsFaceDetectorEnabled)
            {
                ca.motionDetector.FullAnalyzeFPS = 10;
            }
            else
            {
                ca.motionDetector.FullAnalyzeFPS = 5;
            }

            if (chDef.IsInteractiveSearchEnabled)
            {
                ca.motionDetector.IsShadowDetecting = true;
            }                
        }

        // A file named NoShadowDetecting in the working directory turns shadow detection off,
        // overriding the setting above.
        if (File.Exists("NoShadowDetecting"))
        {
            ca.motionDetector.IsShadowDetecting = false;
        }

        // Expert mode copies every configured zone into the detector; any other mode uses one
        // full-frame zone with the channel's minimum object size.
        if (chDef.MdConfigMode == MdConfigModes.Expert)
        {
            if (chDef.Zones != null)
                foreach (var zone in chDef.Zones)
                    ca.motionDetector.AddZone(new MDZone(zone.Map, 10.0f, zone.MinObjWidth, zone.MinObjHeight, zone.ZoneId));
        }
        else
        {
            ca.motionDetector.AddFullFrameZone(chDef.MinObjWidth, chDef.MinObjHeight);
        }
        if (delegatedAnalys)
            ca.motionDetector.IsDisableMoveBorders = true;

        var isHasSoftwareTracker = ca.videoAnalysts_.Count != 0;

        ca.name = $"Channel Analyser, srcId={chDef.Id:N}";
        ca.settings.IsCamMDEnabled = chDef.IsCamMDEnabled;
        // Software detection runs only when the channel enables detection and the camera does not
        // do it; tracker, indexator and face detection all depend on this flag, and archive and
        // sound recording also need an archive writer.
        ca.settings.PrMotionDetect = chDef.IsMotionDetectorEnabled && !chDef.IsCamMDEnabled;
        ca.settings.IsMotionDetectoEnabled = ca.settings.PrMotionDetect;
        ca.settings.IsNeedSoftwareTracker = isHasSoftwareTracker && needFullDecoding && ca.settings.PrMotionDetect;
        ca.settings.IsNeedIndexator = needIndexator && ca.settings.PrMotionDetect;
        ca.settings.ArchiveEnabled = chDef.ArchiveEnabled && archiveWriter != null;
        ca.settings.IsSoundRecOn = chDef.IsSoundRecOn && archiveWriter != null;
        ca.settings.IsInteractiveSearchEnabled = !isReserved && chDef.IsInteractiveSearchEnabled && !chDef.IsCamMDEnabled;
        ca.settings.IsFaceDetectionEnabled = !isReserved && chDef.IsFaceDetectorEnabled
             && ca.settings.PrMotionDetect;

        ca.settings.FaceDetectorMode = chDef.FaceDetectorMode;

        ca.settings.ArchiveMode = chDef.ArchiveMode;
        if (chDef.ArchiveSheduleWeekIntervals != null)
            ca.settings.ArchiveSheduleWeekIntervals = (WeekIntervals)AppHelpers.CloneBySerialization(chDef.ArchiveSheduleWeekIntervals);
        ca.settings.AftRecTime = chDef.ArcPostMDRecTime; //Время которое дописывается после окончания движения.
        // Pre- and post-motion recording times are raised to at least 1, so a configured 0 becomes
        // 1.
        if(ca.settings.AftRecTime < 1) ca.settings.AftRecTime = 1;
        ca.settings.BefRecTime = chDef.ArcPreMDRecTime; //Время до
        if(ca.settings.BefRecTime < 1) ca.settings.BefRecTime = 1;

        ca.settings.NeedAnalysTempProcessing = chDef.ArcRecTempEnabled; //Включен ли алгоритм разгрузки диска.

        // The recording rate is clamped to 1..200; for example 0 becomes 1, 250 becomes 200 and 25
        // stays 25.
        if (chDef.ArcRecTemp < 1) ca.settings.ArcRecTemp = 1;
        else if (chDef.ArcRecTemp > 200) ca.settings.ArcRecTemp = 200;
        else ca.settings.ArcRecTemp = chDef.ArcRecTemp;

        ca.settings.AllowChangeArchiveStream = chDef.AllowChangeArchiveStream && chDef.UseAlternativeStream
            && chDef.ArchiveStreamType == StreamTypes.Alternative;
        ca.settings.UseOptymizedDecoding = chDef.IsUseOprimizedAnalyzeTemp;
        ca.settings.UseSoundDetector = chDef.SoundDetectorEnable && chDef.IsSoundOn;
        ca.settings.SoundDetectorLevel = chDef.SoundDetectorSettings.DetectionLevel;

        // Optimized decoding survives the presence of analysts, face detection or interactive
        // search only when exactly one analyst is attached and it is the one that sets
        // IsSaveFaceImage above; that case switches to I-frames only and every other case turns
        // optimization off.
        if (ca.settings.UseOptymizedDecoding 
            && !chDef.IsCamMDEnabled && chDef.IsMotionDetectorEnabled)
        {
            if (chDef.IsAttachedAnyAnalyst() || chDef.IsFaceDetectorEnabled 
                || chDef.IsInteractiveSearchEnabled)
                if (chDef.AttachedAnalysts.Count == 1)
                {
                    if (chDef.AttachedAnalysts[0].Equals(new Guid("A20F7DEA-F95E-4259-854D-85A2CC3D63D2")))
                        ca.settings.UseOnlyIFrame = true;
                    else ca.settings.UseOptymizedDecoding = false;
                }
                else
                    ca.settings.UseOptymizedDecoding = false;
        }

        //Добавляем зоны в аналитику.
        if (chDef.Zones != null)
        {
            // The same zones are also kept in settings for GetMotionMarkers in the analysis loop,
            // regardless of configuration mode.
            foreach (var zone in chDef.Zones)
                ca.settings.ModeZones.Add(new MDZone(zone.Map, 10.0f, zone.MinObjWidth, zone.MinObjHeight, zone.ZoneId));
        }

        // Runs after UseOptymizedDecoding and IsFaceTrack are final, because the analysis rate
        // depends on both.
        CreateAnalyserDetermineAnalyzeTemp(chDef, ca, timeSpan);
        // The first writer stream is always added, as null when there is no archive writer; a
        // reserved channel writes to the Active archive instead of the main one.
        IList<IFrameWriter2> archiveWriterStreams =  new List<IFrameWriter2>
        {
            GetArchiveFramesWriterStream(chDef, archiveWriter,
                archiveSynchronizing, isReserved ? ArchiveTypes.Active : ArchiveTypes.Archive, ca,
                replicationArchiveProvider)
        };
        // A second stream of type ArchiveDirectFeed2 is added only when the writer reports its
        // archive as enabled.
        if (archiveWriter != null && archiveWriter.IsArchiveEnabled)
        {
            var secondArchive = GetArchiveFramesWriterStream(chDef, archiveWriter,
                archiveSynchronizing, ArchiveTypes.ArchiveDirectFeed2, ca,
                replicationArchiveProvider);
            archiveWriterStreams.Add(secondArchive);
        }

        ca.analystChannel = new ChannelRecorder(ca.logThrottler
            , archiveWriter, ca.videoSourceDescription
            , new ReadOnlyCollection<IFrameWriter2>(archiveWriterStreams)
            , ca.EventSender, ca, chDef, ca.externalSyncHelper, replicationArchiveProvider);

        // Record initiators from a previous run are restored with the time they have left, but
        // only for an archived channel not in AlwaysOn mode. Example: an initiator due 30 s from
        // now is restored with a 30000 ms timeout. Initiators that expired or do not qualify are
        // removed from savedState.
        if (savedState != null)
        {
            var dictToRemove = new List<Tuple<RecordInitiatorTypes, DateTime>>();
            DateTime now = DateTime.Now;
            foreach (var tuple in savedState.RecordInitiators)
            {
                //если запись по расписанию, то загружаем те инициаторы, для которых ещё не истек таймаут.
                if (ca.settings.ArchiveEnabled && ca.settings.ArchiveMode != ChannelArchiveModes.AlwaysOn 
                    && now < tuple.Item2) 
                {
                    var delta = tuple.Item2 - now;
                    var timeout = (int) delta.TotalMilliseconds;
                    ca.analystChannel.OnRecordStopRequested(tuple.Item1, true, timeout, false);
                }
                else
                    dictToRemove.Add(tuple);
            }
            foreach (var tuple in dictToRemove) savedState.RecordInitiators.Remove(tuple);
        }

        return ca;
    } // End CreateAnalyser

    /// <summary>
    /// Returns the writer's archive for the given type and channel, or null without a writer; it
    /// also makes the analyser's sync helper create synchronizers for that archive type when a
    /// synchronizer factory is given.
    /// </summary>
    private static IFrameWriter2 GetArchiveFramesWriterStream(
        SecChannel chDef
        , IEventWriter archiveWriter,
        IArchiveSynchronizerFactory archiveSynchronizing,
        ArchiveTypes archiveType,
        ChannelAnalyser analyser, IReplicationArchiveProvider replicationArchiveProvider)
    {
        IFrameWriter2 archiveFramesWriterStream = null;
        if (archiveWriter != null)
        {
            archiveFramesWriterStream = archiveWriter.GetArchive(archiveType, chDef.Id);

            if (archiveSynchronizing != null)
                analyser.externalSyncHelper.TryCreateSynchronizers(chDef, archiveWriter,
                    archiveSynchronizing, archiveType, ServerFacade.IsReplicationServerActive, replicationArchiveProvider);
        }
        return archiveFramesWriterStream;
    }

    /// <summary> Определяет какой темп записи актуален.</summary>
    private static void CreateAnalyserDetermineAnalyzeTemp(SecChannel chDef
        , ChannelAnalyser analyser
        , TimeSpan analystsWantMaxTimeBetweenFrames)
    {
        // With optimized decoding, expert mode takes UseOnlyIFrame from the channel, replacing the
        // value set in CreateAnalyser; the rate is fixed at 5.
        if (analyser.settings.UseOptymizedDecoding)
        {
            if (chDef.MdConfigMode == MdConfigModes.Expert)
            {
                analyser.settings.MdConfigModeExpert = true;
                analyser.settings.UseOnlyIFrame = chDef.UseOnlyIFrame;
            }

            // Only-I-frame decoding needs at least 4 seconds of pre- and post-motion recording, so
            // smaller values are raised to 4.
            if (analyser.settings.UseOnlyIFrame)
            {
                if (analyser.settings.BefRecTime < 4.0) analyser.settings.BefRecTime = 4.0;//прибиваем гвоздями требования к RecTime
                if (analyser.settings.AftRecTime < 4.0) analyser.settings.AftRecTime = 4.0;//прибиваем гвоздями требования к RecTime
            }

            analyser.settings.AnalyzeTemp = 5.0; //Темп записи обычных каналов.
        }
        else
        {
            // Without optimization, an explicit channel rate wins; otherwise the recording rate is
            // used, capped at 10 or set to 10 when rate processing is off, and face tracking sets
            // 15. Example: ArcRecTemp 25 gives 10.
            analyser.settings.MdConfigModeExpert = false;
            analyser.settings.UseOnlyIFrame = false;
            if (chDef.IsUseAnalyzeTemp)
                analyser.settings.AnalyzeTemp = chDef.AnalyzeTemp;
            else
            {
                analyser.settings.AnalyzeTemp = analyser.settings.ArcRecTemp;
                if (analyser.settings.AnalyzeTemp > 10 || !chDef.ArcRecTempEnabled)
                    analyser.settings.AnalyzeTemp = 10;

                if (analyser.settings.IsFaceTrack)
                    analyser.settings.AnalyzeTemp = 15;
            }
        }

        //Ставим флаг, если аналитик - плагин требует максимальнового времени декодирования.
        if (analystsWantMaxTimeBetweenFrames != TimeSpan.MaxValue)
        {
            // A plugin's maximum gap is turned into the frame rate it needs and raises AnalyzeTemp
            // when higher: 50 ms gives 20 fps, which replaces 5, while 2 s gives 0.5 and changes
            // nothing. A zero gap gives infinity, which the clamp below turns into 200.
            double plm = 1000 / analystsWantMaxTimeBetweenFrames.TotalMilliseconds;

            if (plm > analyser.settings.AnalyzeTemp)
                analyser.settings.AnalyzeTemp = plm;
            analyser.settings.NeedAccurateDecodingFPS = true;
        }

        // The final rate is clamped to 1..200 fps, whatever path set it.
        if (analyser.settings.AnalyzeTemp < 1.0) analyser.settings.AnalyzeTemp = 1.0; //Прибивание гвоздями границы оптимизации.
        else if (analyser.settings.AnalyzeTemp > 200.0) analyser.settings.AnalyzeTemp = 200.0;
    }// End CreateAnalyserDetermineAnalyzeTemp

    #region IDisposable Members
    /// <summary>
    /// Can run once only; later calls, including the finalizer's, return at once. It sets
    /// needDispose so every loop stops, then releases the sync helper, indexator, frame source,
    /// queues, sound detector and plugins. The main analysis thread also calls it when its loop
    /// ends.
    /// </summary>
    public void Dispose()
    {
        if (isDisposed) return;
        isDisposed = true;

        try
        {
            needDispose = true;
            externalSyncHelper.Dispose();

            if (indexator != null)
                indexator.Release();
            // The field is read once into a local so the null check and the Dispose call act on
            // the same source.
            ServerChannelBufferContext source = frameSource;
            if (source != null) source.Dispose();

            analystChannel.ArchiveEvents.Dispose();
            SoundFrameQueue.Clear();
            SoundFrameQueue.Dispose();
            soundDetector.Dispose();
            // The plugin dispatcher is stopped before the analysts it drives are disposed and the
            // list is cleared.
            nonDelegatedAct_.StopAnalysis();
            foreach (VideoAnalyst va in videoAnalysts_) va.Dispose();
            videoAnalysts_.Clear();
        }
        catch (Exception ex) { LogHost.LogException(ex, ""); }
        finally { GC.SuppressFinalize(this); }
    }// End Dispose
    #endregion
}// End class ChannelAnalyser
