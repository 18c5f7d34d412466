/*
 * Runs video analysis for one channel. CreateAnalyser builds an instance from a channel
 * definition: it loads the attached plugin analysts, configures the motion detector and indexator,
 * derives the Settings flags and the decoding rate, opens the archive streams, creates the
 * recorder and reapplies saved recording initiators. StartAnalysis starts AnalysisLoop on its own
 * thread, plus SecondaryAnalysisLoop when EnableMotionDetection is set and an index-cache thread
 * when indexing is on. AnalysisLoop pulls frames from FrameProvider, detects motion, fires channel
 * events, feeds the recorder and the analysts, and polls _stopRequested and _paused. Stopping sets
 * _stopRequested; the loop then ends through FinishAnalysis and Dispose. _recorder is assigned
 * only by CreateAnalyser, and the loop, several properties and Dispose all dereference it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;
using Gardalor.ScheduledReports;
using Gardalor.Util;

//хранит данные и состояние анализатора 
public partial class ChannelAnalyser : IDisposable, ISchedulePlanner
{
    /// <summary>
    /// Static, so this value and the counters below are shared by every analyser in the process.
    /// </summary>
    public static volatile bool SharedStateFlag; //пока статический
    public static int SharedCountA;
    public static int SharedCountB;
    public static int ReinitCounter;

    public readonly Guid InstanceId = Guid.NewGuid();
    public readonly Guid SessionId = Guid.NewGuid();

    string _name;

    /// <summary>
    /// Written by RememberSourceId on the analysis thread; any reader has to take _sourceIdLock as
    /// well.
    /// </summary>
    Guid _lastSourceId = Guid.Empty;
    readonly object _sourceIdLock = new object();
    
    private Thread _analysisThread;
    private Thread _secondThread;

    ChannelFrameRecorder _recorder;

    public FrameSource FrameProvider;
    MotionDetector _motionDetector;
    readonly Tracker _tracker;
    readonly MotionAnalyzerBase _indexator;
    Thread _indexCacheThread;

    public readonly FrameMetrics frameMetrics = new FrameMetrics();
    /// <summary>
    /// For each motion frame, AnalysisLoop enqueues the decoded pixels, the motion map and an empty
    /// FrameDetections here, but only when EnableMotionDetection is set and the frame is decoded.
    /// </summary>
    readonly DataQueue<RawFrameData> _rawFrameQueue = new DataQueue<RawFrameData>(1, false, false);

    readonly AnalystScheduler _analystScheduler;
    readonly ChannelEventReceiver _eventReceiver;
    public IChannelRecorder Recorder => _recorder;
    /// <summary>
    /// Volatile because other threads set it while the analysis, second and index-cache loops poll
    /// it; IsRunning also reads it.
    /// </summary>
    volatile bool _stopRequested;
    /// <summary>
    /// Makes sure NoMotionDetectionEvent fires only once for each stretch of frames without motion;
    /// a frame with motion clears it again.
    /// </summary>
    volatile bool _noMotionReported;
    bool _secondaryFlag;
    
    /// <summary>
    /// Static, shared by all channels, and raised with Interlocked because each channel's analysis
    /// thread increments it.
    /// </summary>
    static int _framesAnalysed;

    string _cameraDescription;
    /// <summary>
    /// Counts the consecutive Acquire calls that returned no frame, capped at 10000. A received
    /// frame resets it to zero, and ISchedulePlanner.QueueLength reports it.
    /// </summary>
    int _idleFrameCount;

    /// <summary>
    /// Bounds each wait for a frame, and the sleep when there is no provider, so the loop sees
    /// stop, pause and recorder work at least this often.
    /// </summary>
    internal const int FrameWaitTimeoutMs = 100;


    /// <summary>
    /// Pausing keeps the thread alive and only makes the loop sleep; StartAnalysis clears this flag
    /// instead of starting a new thread.
    /// </summary>
    volatile bool _paused;   //временно отключили анализ
    private IntPtr _nativeHandle = IntPtr.Zero;
    /// <summary>
    /// Also passed to the recorder; AnalysisLoop writes a "FrameAnalysed" entry through it for
    /// every accepted frame.
    /// </summary>
    readonly AntiFloodPolicy _antiFloodPolicy = new AntiFloodPolicy("Status_Analyser", 120000, false);
    private readonly MotionStartEndTracker _motionStartEndTracker;
    volatile bool _disposed;

    /// <summary>
    /// This getter and the SoundFrameQueue and EventQueue getters below go through _recorder, so
    /// they throw until CreateAnalyser has assigned it.
    /// </summary>
    public IArchiveVideoQueues ArchiveWriter => _recorder.FrameRouter;
    private readonly ExternalArchiveSyncAdapter _syncAdapter = new ExternalArchiveSyncAdapter();
    private readonly TrackIdSelector _trackIdSelector = new TrackIdSelector();

    public SoundLevelDetector SoundDetector = new SoundLevelDetector();

    public SoundQueue SoundFrameQueue { get{return _recorder.SoundFrameQueue;} }
    public DataQueue<CoreEvent> EventQueue { get{return _recorder.EventQueue;} }
    
    /// <summary>
    /// Read from Settings on every access, so StartAnalysis, WaitForStop and TryJoinThreads each
    /// decide about the second thread from the setting as it is at that moment.
    /// </summary>
    private bool IsSecondThreadNeeded { get{return Settings.EnableMotionDetection; } }

    private readonly List<VideoAnalyst> _analysts = new List<VideoAnalyst>();
    public  ChannelSettings Settings = new ChannelSettings();

    public static int FramesAnalysedCount{ get{return _framesAnalysed;} }
    /// <summary>
    /// Reflects only the stop flag, not whether any thread is alive.
    /// </summary>
    public bool IsRunning{get{return !_stopRequested;} }
    internal List<VideoAnalyst> Analysts{ get{return _analysts; } }
    int ISchedulePlanner.QueueLength { get{ return _idleFrameCount; } }
    internal ScheduledReportEngine ScheduledReportEngine { get; }


    /// <summary>
    /// Creates neither the recorder nor the motion detector; CreateAnalyser supplies both. It
    /// passes a null tracker here, and AnalysisLoop checks for that.
    /// </summary>
    public ChannelAnalyser(SecChannel chDef, string name, Tracker tracker, MotionAnalyzerBase indexator, ServerEventReceiver serverEventReceiver, ScheduledReportEngine scheduledReportEngine)
    {
        _tracker = tracker;
        _indexator = indexator;
        ScheduledReportEngine = scheduledReportEngine;
        _eventReceiver = new ChannelEventReceiver(serverEventReceiver, chDef.Id);
        _name = name;
        _motionStartEndTracker = new MotionStartEndTracker(chDef.MotionStartEndEventEnabled);
        _analystScheduler = new AnalystScheduler();
    }

    /// <summary>
    /// Exceptions are caught and logged, because an exception escaping a finalizer would terminate
    /// the process.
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


    /// <summary>
    /// Returns true only in BySchedule mode. If week intervals exist, it checks whether the frame's
    /// local time falls in an interval with the given status. Without intervals, only the Always
    /// status counts. Example: BySchedule with null intervals and ByDetection gives false.
    /// </summary>
    bool IsSheduled(DateTime utcTime, SelectedStatus status)
    {
        return Settings.ArchiveMode == ChannelArchiveModes.BySchedule
               && (Settings.ArchiveSheduleWeekIntervals != null &&
                   Settings.ArchiveSheduleWeekIntervals.IsInside(utcTime.ToLocalTime(), status)
                   || Settings.ArchiveSheduleWeekIntervals == null &&
                   status == SelectedStatus.Always);
    }


    bool ISchedulePlanner.IsSheduled(DateTime utcTime, SelectedStatus status)
    {
       return IsSheduled(utcTime,status);
    }

    /// <summary>
    /// First stops archive recording, then shuts the recorder down, and only then disposes, which
    /// tears down the frame router and the queues the recorder used. It runs on the analysis thread
    /// when the loop ends.
    /// </summary>
    void FinishAnalysis()
    {
        _recorder.ArchiveRecording = false;
        _recorder.Shutdown();
        Dispose();
        
    }

    /// <summary>
    /// Works on a copy of the motion map. The first pass indexes the frame image. DetectMotion may
    /// then return an anti-shadow map with its own indexed image, and a second pass adds those
    /// regions to the same mms. After that, every classified region is registered as an anti-shadow
    /// index and gets its own MotionObjectClustersEvent.
    /// </summary>
    private void IndexateObjects(FrameDetections mms, IEncodedFrame frame, MotionMap mmIndexed)
    {
        MotionMap mm = new MotionMap(mmIndexed);
        ImageData img = frame.ToImageData();
        GetObjectsByNewIndexator(mms, mm, img);
        ImageData indexatedMap;
        MotionMap antiShadow = _indexator.DetectMotion(img, mm, out indexatedMap);
        if (antiShadow != null)
        {
            GetObjectsByNewIndexator(mms, antiShadow, indexatedMap);
        }
        ProduceAntiShadowIndexes(mms);
        foreach (MapRegion mf in mms.Regions)
        {
            if (mf.Kind != null)
            {
                _eventReceiver.FireNewChannelEvent(new MotionObjectClustersEvent(frame.Id, frame.Timestamp, mf.Kind.Save(), mf.Bounds));
            }
        }

    }

    /// <summary>
    /// Adds a region only for motion objects whose description carries an Index. A null description
    /// is skipped silently, while a null index is logged. An exception is logged, and any regions
    /// added before it stay in mms.
    /// </summary>
    private void GetObjectsByNewIndexator(FrameDetections mms, MotionMap mm, ImageData img)
    {
        try
        {
            var detParam = new StateFlags() { IsEnabled = false, IsLocked = false, IsVisible = false };
            // A background image is supplied only for MotionDetectorBase2 detectors; any other
            // detector gives null.
            BackgroundImage curBackImg = _motionDetector is MotionDetectorBase2
                ? GetBackgroundImage()
                : null;
            _indexator.ProcessFrame(img, mm, curBackImg, detParam);
            int mmObjCount = mm.motionObjects.Count;
            for (int i = 0; i < mmObjCount; i++)
            {
                Rect rect = mm.motionObjects[i].GetRelativeResponse();
                var od = (ObjectDescriptionBase)mm.motionObjects[i].ObjectDescription;
                if (od != null)
                {
                    ObjectClassifier ix = od.Index;

                    if (ix != null)
                    {
                        // Index = i ties the region to the object's position in mm.motionObjects.
                        MapRegion mf = new MapRegion(rect, mm.motionObjects[i].id){Map = mm, Index = i, Kind = ix};
                        mms.AddRegion(mf);
                    }
                    else
                    {
                        LogHost.LogErrorMessage("Результаты работы индексатора некорректны.");
                    }
                }
            }


        }
        catch (Exception e)
        {
            LogHost.LogException(e, "aneieirosados");
        }
    }


    /// <summary>
    /// Registers each region that has a Kind with the indexator, keyed by region id, frame id and
    /// source id.
    /// </summary>
    void ProduceAntiShadowIndexes(FrameDetections mms)
    {
        foreach (MapRegion mf in mms.Regions)
        {
            if (mf.Kind != null)
            {
                _indexator.SetIndexAntiShadow(mf.Kind, mf.Id, mms.FrameId, mms.SourceId);
            }
        }
    }

    /// <summary>
    /// Runs on the background thread that StartAnalysis creates when indexing is enabled. It polls
    /// the indexator every 20 ms and turns each dequeued entry into a ChannelRecord. The list,
    /// source id and timestamp are passed by ref on every call. The loop exits once _stopRequested
    /// is seen.
    /// </summary>
    private void UpdateCacheForArchive()
    {
        Guid srcId = Guid.Empty;
        var timeStamp = DateTime.MinValue;
        List<int> il = new List<int>();
        while (!_stopRequested)
        {
            Guid eventId = default(Guid);
            if (!_indexator.TryDequeueEvent(ref il, ref srcId, ref timeStamp, ref eventId))
            {
                Thread.Sleep(20);
                continue;
            }
                
            var evnt = new ChannelRecord(srcId, il, eventId, timeStamp);
            ProduceIndexationEvent(evnt);
        }
    }

    /// <summary>
    /// Saves one MotionObjectIndexesEvent through the recorder for each index, so indices [3, 7]
    /// give two events. Null indices produce nothing.
    /// </summary>
    private void ProduceIndexationEvent(ChannelRecord evnt)
    {
        if (evnt.Indices != null)
        {
            foreach (int i in evnt.Indices)
            {
                var ri = new MotionObjectIndexesEvent(evnt.FrameId, null, evnt.Id, i);
                var cevnt = CoreEvent.CreateChannelEvent(evnt.SourceId, ri, SystemInitiatorFactory.GetInitiator(SystemInitiatorTypes.Empty), default(EventCategories));
                _recorder.SaveEvent(cevnt);
            }
        }
    }

    private void RememberSourceId(IEncodedFrame frame)
    {
        var guidId = frame.SourceId;
        lock (_sourceIdLock)
            _lastSourceId = guidId;
    }

    

    /// <summary>
    /// Each pass does the following in order: check for pause, run the recorder's scheduled tasks
    /// and queued frames, acquire a frame, check for stop, handle the sound detector, process the
    /// sync adapter, then analyse the frame. The finally block disposes every acquired frame,
    /// including those skipped with continue.
    /// </summary>
    void AnalysisLoop()
    {
        try
        {
            // Recording is switched off at once and announced, so clients start from a known
            // recording state.
            _recorder.ArchiveRecording = false;//Сразу ставим
            _eventReceiver.FireNewChannelEvent(new ArchiveRecChangedEvent(_recorder.ArchiveRecording));
            while (!_stopRequested)
            {
                IFrameHeader f = null;
                try
                {
                    // While paused, neither the recorder nor the sync adapter is serviced, and no
                    // frame is acquired.
                    if (_paused)//если решили временно отключить анализ
                    {
                        Thread.Sleep(300);
                        continue;
                    }
                    // Runs on every pass, even without a frame, so recorder work keeps moving at
                    // least every FrameWaitTimeoutMs.
                    _recorder.StartScheduledTasks();
                    _recorder.ProcessFrames();

                    if (FrameProvider != null)
                    {
                        f = FrameProvider.Acquire(FrameWaitTimeoutMs);
                    }
                    else
                        Thread.Sleep(FrameWaitTimeoutMs);

                    // Returning here skips the queue reset after the loop, but the finally block
                    // still disposes the frame just acquired.
                    if (_stopRequested)
                    {
                        FinishAnalysis();
                        return;
                    }

                    // Set in CreateAnalyser from SoundDetectorEnable together with IsSoundOn.
                    // ArchiveDurationSeconds here holds the sound detection level copied from
                    // SoundDetectorSettings.DetectionLevel.
                    if (Settings.IsCloudUploadEnabled) //если детектор включен
                    {
                        bool dicAlertEventEnable = false;
                        if (SoundDetector.ShouldEmitAtLevel(Settings.ArchiveDurationSeconds))//событие тревоги звукового детектора
                        {
                            _eventReceiver.FireNewChannelEvent(new SoundDetectorAlertEvent());
                            dicAlertEventEnable= true;
                        }


                        // The non-short-circuit | always evaluates ShouldEmitShort. A result event
                        // is sent when that returns true or when an alert was fired just above.
                        if (SoundDetector.ShouldEmitShort() | dicAlertEventEnable)//отправляем событие об уровне звука и пороге детектора
                        {
                            _eventReceiver.FireNewChannelEvent(new SoundDetectorResultEvent(new SoundDetectorData() { DetectLevel = Settings.ArchiveDurationSeconds, Level = SoundDetector.CurrentLevel }));
                        }

                    }

                    // Processed on every unpaused pass, whether or not a frame arrived.
                    _syncAdapter.Process();

                    if (f != null)
                    {
                        _idleFrameCount = 0;
                        // A frame dated at or before SafeMinDate is skipped after being disposed
                        // in the finally block.
                        if (f.Timestamp <= TimeUtils.SafeMinDate)//игнорируем кадры, если фрейм слишком старый
                            continue;
                        // Frames that are not IEncodedFrame are skipped. yv below may be null when
                        // the frame is not decoded.
                        var yuvFrame = f as IEncodedFrame;

                        if (yuvFrame == null)
                            continue;

                        IDecodedVideoFrame yv = f as IDecodedVideoFrame;


                        RememberSourceId(yuvFrame);

                        _antiFloodPolicy.WriteLog("FrameAnalysed", string.Format("srcId={0}, encFormat={1}, camDescr={2}",yuvFrame.SourceId,yuvFrame.Encoding,_cameraDescription), false);

                        frameMetrics?.RegisterFrame();
                        Interlocked.Increment(ref _framesAnalysed);

                        MotionMap mmd = null;
                        // CreateAnalyser sets both flags from the software motion detector
                        // setting. When they are off, mmd stays null and only the analysts see the
                        // frame.
                        if (Settings.ShowOverlays && Settings.ShowLabels)
                        {
                            if (_motionDetector is MotionDetectorBase mds)
                            {
                                // Noise filtering is skipped only for optimized analysis of
                                // compressed formats.
                                mds.SkipNoiseFiltering = Settings.IsBusy && FrameFormatExtensions.IsCompressedFormat(yuvFrame.Encoding);
                                mmd = mds.DetectFrame(yuvFrame);
                            }
                            else // motiondetectormc
                            {
                                // The width given to the detector, and to the tracker below, is
                                // computed from the stride at 24 bits per pixel rather than read
                                // from the frame.
                                int cameraTemp = ChartRenderer.GetPixelWidth(yuvFrame.Stride, 24);

                                mmd = _motionDetector.Detect(yuvFrame.Stride, 
                                            yuvFrame.Flags,0, cameraTemp, yuvFrame.GetPayload(), yuvFrame.Timestamp);
                            }

                            // A null map from the detector takes the no-motion branch.
                            if (mmd != null && mmd.MotionExists) 
                            {
                                // Records the time of motion on the recorder, so motion-driven
                                // recording can proceed.
                                _recorder.SetLastMotionTime(f.Timestamp);//ставим разрешение на запись
                                _noMotionReported = false;

                                // Motion regions are computed against Settings.MotionZones. The
                                // track selector and the start/end tracker both see the same
                                // region array before the detection event is fired with the
                                // current track id.
                                MotionRegion[] motId = MotionEventFactory.GetMotionRegions(mmd, Settings.MotionZones);
                                _trackIdSelector.SetTrackedObjects(motId);
                                _motionStartEndTracker.RegisterMotion(motId);
                                Guid sensSt = _trackIdSelector.GetCurrentTrackId();
                                _eventReceiver.FireNewChannelEvent(new MotionDetectionEvent(yuvFrame.Id, f.Timestamp, MotionEventFactory.GetObjectRects(mmd), MotionEventFactory.GetZoneFlags(mmd), MotionEventFactory.GetMotionLevels(mmd), mmd.Width, mmd.Height, mmd.ColorMap, sensSt));

                                // The tracker may replace mmd by ref, so indexing, saving and the
                                // raw-frame queue below use the tracker's map.
                                if (_tracker != null)
                                {
                                    _tracker.Process(yuvFrame.Stride, yuvFrame.Flags,
                                        0, ChartRenderer.GetPixelWidth(yuvFrame.Stride, 24), yuvFrame.GetPayload(), yuvFrame.Timestamp, ref mmd);
                                }
                                
                                // A second recorder pass, after the motion time has been updated
                                // for this frame.
                                _recorder.ProcessFrames();
                                var mms = new FrameDetections(yuvFrame.Id, yuvFrame.Timestamp, yuvFrame.SourceId);

                                // Indexing takes priority over notification. With neither enabled,
                                // mms stays empty and nothing is saved below.
                                if (Settings.IsIndexingEnabled)
                                    IndexateObjects(mms,yuvFrame, mmd);
                                else if (Settings.IsNotificationEnabled)//GET indexes
                                {
                                    int cnt = mmd.motionObjects.Count;
                                    for (int i = 0; i < cnt; i++)
                                    {
                                        MapRegion mf = new MapRegion(mmd.motionObjects[i].GetRelativeResponse(), mmd.motionObjects[i].id){Map = mmd, Index = i};
                                        mms.AddRegion(mf);
                                    }
                                }

                                //Сохранить индексы объектов в архив. 
                                if (Settings.IsRecordingEnabled && mms.Regions != null && mms.Regions.Count>0)
                                {
                                    // Example: in BySchedule mode, with an interval marked
                                    // ByDetection that covers the frame time, the detections are
                                    // saved even without a manual request.
                                    if (_recorder.RecordingRequested || Settings.ArchiveMode == ChannelArchiveModes.AlwaysOn
                                        || Settings.ArchiveMode == ChannelArchiveModes.MDandManual
                                        || IsSheduled(f.Timestamp, SelectedStatus.Always)
                                        || IsSheduled(f.Timestamp, SelectedStatus.ByDetection))
                                    {
                                        _recorder.SaveDetectionEvents(mms);
                                    }
                                    
                                }


                                // Only a decoded frame can be queued, because the raw pixel bytes
                                // come from IDecodedVideoFrame.
                                if (Settings.EnableMotionDetection && yv != null)//Save for face detection
                                {
                                    _rawFrameQueue.Enqueue(new RawFrameData(yv.PixelBytes, yv.Width, yv.Height, yv.Stride,mmd, new FrameDetections(yuvFrame.Id, yuvFrame.Timestamp, yuvFrame.SourceId)));
                                }
                            }
                            else //no motion
                            {
                                // Reports no-motion to both trackers on every such frame, but
                                // fires the event only on the first one.
                                _motionStartEndTracker.RegisterNoMotion(f.Timestamp);
                                _recorder.SetNoMotionTime(f.Timestamp);//запрещаем запись
                                if (!_noMotionReported)
                                {
                                    _eventReceiver.FireNewChannelEvent(new NoMotionDetectionEvent(yuvFrame.Id, yuvFrame.Timestamp));
                                    _noMotionReported = true;

                                }
                            }

                            // Drained after every frame that went through motion detection,
                            // whichever branch it took.
                            foreach (RawEvent ev in _motionStartEndTracker.GetMotionEvents())
                            {
                                _eventReceiver.FireNewChannelEvent(ev);
                            }

                        }

                        // Analysts get every accepted frame. mmd is null when motion detection is
                        // off.
                        if (yuvFrame != null)
                        {
                            FireAnalystAndMovementEvents(yuvFrame, yv, mmd);
                        }
                    }
                    else
                    {
                        // The cap keeps the counter at 10000 or below however long the source
                        // stays silent.
                        if (_idleFrameCount < 10000)
                            _idleFrameCount++;
                    }
                }
                catch (OutOfMemoryException ex)
                {
                    LogHost.LogException(ex, "Сбрасываем сервер.");
                    ServerProblemsStorage.SaveServerProblems(ServerProblems.OutOfMemory);
                    ProcessExitHelper.ForceGarbageCollectAndExit(1);
                }
                catch (ThreadAbortException)
                {
                   // ResetAbort cancels the automatic rethrow, and setting the stop flag lets the
                   // loop leave through the normal cleanup after it.
                   Thread.ResetAbort();
                   _stopRequested = true;
                }
                catch (Exception ex)
                {
                    // Any other error is logged for this frame only, and the loop moves on to the
                    // next pass.
                    LogHost.LogException(ex, "Ошибка в системе анализа");
                }
                finally
                {
                    if (f != null)
                        ((IDisposable)f).Dispose();
                }


            }

            //заканчиваем тред
            _recorder.ResetQueues();
            // Queues are cleared before FinishAnalysis, which disposes the sound queue.
            SoundFrameQueue.Clear();
            EventQueue.Clear();
            FinishAnalysis();
        }
        catch (ThreadAbortException)
        { }
        catch (OutOfMemoryException ex)
        {
            LogHost.LogException(ex, "Сбрасываем сервер.");
            ServerProblemsStorage.SaveServerProblems(ServerProblems.OutOfMemory);
            ProcessExitHelper.ForceGarbageCollectAndExit(1);
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "anmain");
            
        }

    }

    /// <summary>
    /// Does nothing when no analysts are loaded. The detector is passed only when it is a
    /// MotionDetectorBase2, otherwise null.
    /// </summary>
    private void FireAnalystAndMovementEvents(IEncodedFrame yuvFrame, IDecodedVideoFrame analystFrame, MotionMap motionMap)
    {
       
        if (_analysts.Count == 0)//когда нет аналитик
            return;

        MotionDetectorBase2 mds = _motionDetector as MotionDetectorBase2;
        _analystScheduler.FireAnalystAndMovementEvents(yuvFrame, analystFrame, motionMap, mds);
    }


    

    BackgroundImage GetBackgroundImage()
    {
        // Returns null when the current detector is not a MotionDetectorBase.
        return (_motionDetector as MotionDetectorBase)?.GetBackgroundImage();
    }

    

    public object ProcessAnalystCommand(int clientId, Guid pluginId, object cmdObj)
    {
        try
        {
            // Matches the first analyst whose runtime type GUID equals pluginId. It returns null
            // when there is none or when ProcessCommand throws.
            VideoAnalyst va = _analysts.FirstOrDefault(e => e.GetType().GUID == pluginId);
            if (va == null) //или его нет
                return null;

            return va.ProcessCommand(cmdObj);
        }
        catch (Exception)
        {
        }

        return null;
    }

    /// <summary>
    /// Запуск обработки видео.
    /// </summary>
    public void StartAnalysis()
    {
        // A paused analyser only has its flag cleared; its existing thread resumes.
        if (_paused)
        {
            _paused = false;
            return;
        }

        // A live thread that was not asked to stop means the analyser is already running, so the
        // method returns. A thread that was asked to stop is joined for up to 5 s, or 10 s for the
        // second thread. If the join times out, this is only logged and new threads are created
        // anyway.
        bool threadAlive = false;
        if (_analysisThread != null && _analysisThread.IsAlive)
        {
            if (_stopRequested)
            {
                if (!_analysisThread.Join(5000))
                    LogHost.LogErrorMessage("Не дождались остановки потока аналайзера. 84yra9iw83hr.");
            }
            else
                threadAlive = true;
        }

        if (IsSecondThreadNeeded && _secondThread != null && _secondThread.IsAlive)
        {
            if (_stopRequested)
            {
                if (!_secondThread.Join(10000))
                    LogHost.LogErrorMessage("Не дождались остановки второго потока аналайзера. 8476yra9iw83hr.");
            }
            else
                threadAlive = true;
        }

        if (threadAlive)
            return;

        _analysisThread = ThreadUtils.CreateThread(AnalysisLoop, string.Format("ChannelAnalyzer {0}", _name));
        // Cleared after the thread object exists but before it starts, so the new loop does not
        // exit immediately.
        _stopRequested = false;

        if (IsSecondThreadNeeded)
        {
            // The second thread is started before the main analysis thread.
            _secondThread = ThreadUtils.CreateThread(SecondaryAnalysisLoop, string.Format("ChannelAnalyzer Second {0}", _name));
            _secondThread.Start();
        }

        _analysisThread.Start();

        if (Settings.IsIndexingEnabled)
        {
            // A new background index-cache thread is created each time startup gets this far.
            _indexCacheThread = new Thread(UpdateCacheForArchive) {IsBackground = true};
            _indexCacheThread.Start();
        }
    }

    //временно выключить обработку видео
    public void PauseAnalysis()
    {
        _paused = true;
    }

    //остановка обработки видео
    public void RequestStop()
    {
        // Only sets the flag and shuts the recorder down; the threads finish on their own when
        // they poll the flag.
        _stopRequested = true;
        _recorder?.Shutdown();
    }

    public bool WaitForStop()
    {
        try
        {
            // If a stop was already requested, this returns true at once without joining anything.
            if (_stopRequested)
            {
                return true;
            }
            // On success, the thread references are cleared and the stop flag is set. The method
            // returns false when the main join exceeds 5 s, the second join exceeds 10 s, or an
            // exception occurs.
            ThreadUtils.SleepInterruptAndAbort(_analysisThread);
            if(IsSecondThreadNeeded)
                ThreadUtils.SleepInterruptAndAbort(_secondThread);
            if (_analysisThread.Join(5000))
            {
                if (IsSecondThreadNeeded && _secondThread.Join(10000) == false)
                {
                    return false;
                }

                _analysisThread = null;
                _secondThread = null;
                _stopRequested = true;

                return true;
            }
        }
        catch (Exception)
        {
        }
        return false;
    }

    public bool TryJoinThreads(int timeOut = 60000)
    {
        try
        {
            // The second thread is only checked when the main thread was still alive. A dead main
            // thread, or any exception, yields true.
            _stopRequested = true;
            if (_analysisThread != null && _analysisThread.IsAlive)
            {
                if (!_analysisThread.Join(timeOut))
                {
                    LogHost.LogErrorMessage("Не удалось завершить поток ChannelAnalyser за указанное время. Поток завис.");
                    return false;
                }

                if (IsSecondThreadNeeded && _secondThread != null && _secondThread.IsAlive &&
                    !_secondThread.Join(timeOut))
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
    }

    /// <summary>
    /// Maps the analysis settings onto the decoder request. Example: when IsBusy and
    /// IsStopRequested are both set, the decoder takes I-frames only at 3.5 fps. When not busy,
    /// DecodingFps takes ReconnectDelaySeconds, which CreateAnalyserDetermineAnalyzeTemp keeps
    /// between 1 and 200.
    /// </summary>
    public static void ConfigureDecoder(FrameRequest cfg, ChannelSettings analysisProcessingData)
    {
        
        cfg.Config.DisableReinitializeDecoder = true;

        if (!NeedsFullImage(analysisProcessingData))
        {
            cfg.Config.VideoRequiredType = VideoRequiredTypes.SmallImage; // Аналитикам требуется только малое изображение  
        }

        if (analysisProcessingData.IsBusy) //оптимизированный анализ кадров, то есть часть кадров не полностью декодированны
        {
            cfg.Config.VideoRequiredFramesSkippingMode = analysisProcessingData.IsStopRequested ? VideoRequiredFramesSkippingModes.IFrame : VideoRequiredFramesSkippingModes.PFrameEveryOther;
            cfg.Config.DecodingFps = 3.5;
        }
        else
        {
            cfg.Config.DecodingFps = analysisProcessingData.ReconnectDelaySeconds;
        
        }

        // Partial decoding stays allowed only when the channel is busy and indexing is off.
        if (!analysisProcessingData.IsBusy || analysisProcessingData.IsIndexingEnabled)
        {
            cfg.Config.DisablePartlyDecodeForH264AndMpeg4 = true;
        }

        if (analysisProcessingData.IsPaused)
        {
            // IsPaused is set by CreateAnalyserDetermineAnalyzeTemp whenever some analyst declared
            // a maximum time between frames.
            cfg.Config.UseAccurateDecodingFps = true;
        }
    }

    static bool NeedsFullImage(ChannelSettings settings)
    {
        // Full-size images are requested when any of these three consumers is active.
        return settings.EnableFaceDetection || settings.EnableMotionDetection || settings.IsIndexingEnabled;
    }

    /// <summary>
    /// Метод создает анализатор.
    /// </summary>
    public static ChannelAnalyser CreateAnalyser(SecChannel chDef, ChannelAnalyserState savedState, IEventArchiveWriter archiveWriter, IReplicationFactory archiveSynchronizing, ServerEventReceiver er, bool isReserved, IReplicationArchiveProvider replicationArchiveProvider, IPluginAnalystToolSet analystToolSet, IMultiServerConfigReader multiServerConfigReader, IChannelsConfigReader channelsConfigReader, ScheduledReportEngine scheduledReportEngine)
    {
        // Each analyser gets its own indexator; it receives settings only when
        // createMotionDetector holds.
        MotionAnalyzerBase indexator = AnalystSettingsRegistry.Instance.CreateIndexator();
        ChannelAnalyser analyser = new ChannelAnalyser(chDef, "analysis system", null, indexator, er, scheduledReportEngine)
        {
            _cameraDescription = string.Format("{0} {1}", chDef.Ip, chDef.DevModelName)
        };

        IPluginsConfigReader plcr = analystToolSet.ConfigReader;
        // Keeps the smallest interval any analyst asks for. TimeSpan.MaxValue means no analyst
        // asked.
        TimeSpan analystsWantMaxTimeBetweenFrames = TimeSpan.MaxValue;
        bool canAnalystWorkWithAnalyzeTemp = false;

        // Analysts are loaded only for non-reserved channels that have analysts or a software
        // motion detector, and not while the configurator runs.
        if (!isReserved && (chDef.IsAttachedAnyAnalyst() || IsSoftwareMotionDetectorUsed(chDef)) && !AppEnvironment.IsConfiguratorRunning)
        {
            var addedIds = new List<Guid>();
            foreach (Guid a in chDef.AttachedAnalysts)
            {
                // Duplicate analyst ids in the channel list are loaded once.
                if (addedIds.Contains(a))
                    continue;
                addedIds.Add(a);
                try
                {
                    // Ids missing from the registry are skipped; this is logged for every id
                    // except one specific id.
                    if (!AnalystSettingsRegistry.Instance.Analysts.ContainsKey(a))
                    {
                        if (a != new Guid("A20F7DEA-F95E-4259-854D-85A2CC3D63D2"))
                            LogHost.LogErrorMessage(string.Format("На канале {0}, id = {1} не удалось загрузить аналитик id = {2}", chDef.Name, chDef.Id, a));
                        continue;
                    }

                    // If the created object is not a VideoAnalyst, the next line throws and the
                    // outer catch logs it, so that analyst is skipped.
                    var va = Activator.CreateInstance(AnalystSettingsRegistry.Instance.Analysts[a].AnalystType) as VideoAnalyst;
                    {
                        // Вызывается тогда, когда аналитик происходит срабатывание
                        var guidId = a;
                        // guidId is a per-iteration copy, so each analyst's callback reports its
                        // own id.
                        va.GenerateEvent = (extEvent, isAlarm) => { analyser._eventReceiver.OnAnalystEvent(extEvent, isAlarm, guidId); };

                        //Плагин аналитики всегда получает PluginEnvironment с общими и канальными настройками плагина (или null)
                        PluginSettings pluginSettings;
                        // Both fields start as null. If the lookup fails, the error is logged and
                        // whatever was not yet found stays null.
                        pluginSettings.channelSpecificSettings = null;
                        pluginSettings.generalSettings = null;
                        try
                        {
                            AnalystSettingsDeserializer changesSerializer = new AnalystSettingsDeserializer();
                            pluginSettings.channelSpecificSettings = changesSerializer.FindAndDeserializeSettingsInChannel(a, chDef);

                            if (plcr.ConfigExists)
                            {
                                pluginSettings.generalSettings = plcr.FindGeneralPluginSettings(a);
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHost.LogException(ex, "");
                        }

                        List<MDZone> zones = new List<MDZone>();

                        if (chDef.Zones != null)
                        {
                            foreach (MDZoneDef z in chDef.Zones)
                            {
                                zones.Add(new MDZone(z.Map, 10,z.MinObjWidth,z.MinObjHeight,z.ZoneId));
                            }
                        }

                        // An analyst may install its own detector. The default detector is created
                        // after this loop only if none was installed.
                        va.ReplaceMotionDetector = detector => analyser._motionDetector = detector;

                        var plenv = new PluginEnvironment()                                                        
                                    {channelSettings = new AnalystEnvironment(){mdZones = zones, perspectiveSettings = chDef.PerspectiveSettings},
                                            pluginSettings = pluginSettings};
                 
                        va.Initialize(chDef.Id, analystToolSet, plenv);

                        analyser._analysts.Add(va);
                        // One analyst that cannot handle partly decoded frames is enough to enable
                        // face detection later, which forces full images in ConfigureDecoder.
                        if (!va.SupportsPartlyDecodedFrames)
                            canAnalystWorkWithAnalyzeTemp = true;

                        // These two ids set IsDirty and force a 20 ms interval, which later
                        // becomes a rate of at least 1000 / 20 = 50. IsDirty is overwritten for
                        // each analyst, so the last one loaded decides it.
                        bool restrictVisibility = a == new Guid("3FD6A594-8795-44F9-B1E1-8D53112E518C") ||
                                                  a == new Guid("6AC18433-DF38-4208-B59C-6561D04E5FC8");
                        analyser.Settings.IsDirty = restrictVisibility;

                        if (va.MaxTimeBetweenFrames < analystsWantMaxTimeBetweenFrames)
                            analystsWantMaxTimeBetweenFrames = va.MaxTimeBetweenFrames;

                        if (restrictVisibility)
                            analystsWantMaxTimeBetweenFrames = TimeSpan.FromMilliseconds(20);
                    }


                }
                catch (Exception ex)
                {
                    LogHost.LogException(ex, string.Empty);
                }

            }

        

            var evntProc = analyser._analystScheduler;
            evntProc.SetAnalysts(analyser._analysts);
            // Set to one more than the number of frames the scheduler reports as required for its
            // analysts.
            analyser.Settings.MinimumRegionCount = evntProc.GetRequiredFrameCount() + 1;

        }


        // Indexing needs a non-reserved channel with the indexator enabled and the camera's own
        // motion detection off.
        bool createMotionDetector = !isReserved && chDef.IsIndexatorEnabled && !chDef.IsCamMDEnabled;

        if (analyser._motionDetector == null)
        {
            analyser._motionDetector = new NativeMotionDetectorPlugin();
        }

        if (createMotionDetector)
        {
            AnalysisSettings forObjLists = new AnalysisSettings()
            {
                 ChannelId = chDef.Id
                , MinObjectWidth = chDef.MinIxObjWidth
                , MaxObjectWidth = chDef.MaxIxObjWidth
                , MinObjectHeight = chDef.MinIxObjHeight
                , MaxObjectHeight = chDef.MaxIxObjHeight
                , MixtureDistributionEnabled = chDef.MixtureDistributionEnable
                , PerspectiveModel = chDef.PerspectiveEnable? new PerspectiveEstimator(chDef.PerspectiveSettings):null
                , CameraPosition = CommonTools.Indexator.CamerasPositions.MotionCamera,
            };
            
            indexator.ApplySettings(forObjLists);
        }
        // Full-analysis rate for this detector kind: 10 when indexing or face detection is on,
        // otherwise 5.
        if (analyser._motionDetector.IsMcMotionDetector)
        {
            if (chDef.IsIndexatorEnabled)
            {
                analyser._motionDetector.FullAnalyzeFPS = 10;
            }
            else if (chDef.IsFaceDetectorEnabled)
            {
                analyser._motionDetector.FullAnalyzeFPS = 10;//так нужно для портретов
            }
            else
            {
                analyser._motionDetector.FullAnalyzeFPS = 5;
            }

            if (chDef.IsInteractiveSearchEnabled)
            {
                analyser._motionDetector.IsShadowDetecting = true;
            }
        }

        //отключение выделения теней через файлик
        if (File.Exists("NoShadowDetecting")) analyser._motionDetector.IsShadowDetecting = false;

        // Expert mode copies each configured zone; the other modes use one full-frame zone with
        // the channel's minimum object size.
        if (chDef.MdConfigMode == MdConfigModes.Expert)
        {
            foreach (MDZoneDef z in chDef.Zones)
            {
                analyser._motionDetector.AddZone(new MDZone(z.Map, 10,z.MinObjWidth,z.MinObjHeight,z.ZoneId));
            }
        }
        else
        {
            analyser._motionDetector.AddFullFrameZone(chDef.MinObjWidth, chDef.MinObjHeight);
        }

        bool hasAnalysts = analyser._analysts.Count != 0;

        // Флаги 
        analyser._name = string.Format("Channel Analyser, srcId={0:N}", chDef.Id);

        analyser.Settings.IsAudioEnabled = chDef.IsCamMDEnabled;
        // ShowLabels means the software motion detector is on. Indexing and EnableMotionDetection
        // both require it, and EnableMotionDetection also decides whether the second thread runs.
        analyser.Settings.ShowLabels = chDef.IsMotionDetectorEnabled && !chDef.IsCamMDEnabled;
        analyser.Settings.ShowOverlays = analyser.Settings.ShowLabels;
        analyser.Settings.EnableFaceDetection = hasAnalysts & canAnalystWorkWithAnalyzeTemp;
        analyser.Settings.IsIndexingEnabled = createMotionDetector && analyser.Settings.ShowLabels;
        analyser.Settings.IsRecordingEnabled = chDef.ArchiveEnabled && archiveWriter != null;
        analyser.Settings.IsAlarmEnabled = chDef.IsSoundRecOn && archiveWriter != null;
        analyser.Settings.IsNotificationEnabled = !isReserved && chDef.IsInteractiveSearchEnabled && !chDef.IsCamMDEnabled;
        analyser.Settings.EnableMotionDetection = !isReserved && chDef.IsFaceDetectorEnabled && analyser.Settings.ShowLabels;
        
        analyser.Settings.FaceDetectorMode = chDef.FaceDetectorMode;
        analyser.Settings.ArchiveMode = chDef.ArchiveMode;
        if (chDef.ArchiveSheduleWeekIntervals != null)
        {
            analyser.Settings.ArchiveSheduleWeekIntervals = CloneHelper.DeepClone(chDef.ArchiveSheduleWeekIntervals);
        }

        // Both thresholds are clamped to at least 1. The I-frame-only case raises them to at least
        // 4 later.
        analyser.Settings.ObjectThreshold = chDef.ArcPostMDRecTime;
        if (analyser.Settings.ObjectThreshold < 1)
            analyser.Settings.ObjectThreshold = 1;

        analyser.Settings.MotionThreshold = chDef.ArcPreMDRecTime;
        if (analyser.Settings.MotionThreshold < 1)
            analyser.Settings.MotionThreshold = 1;

        analyser.Settings.IsRunning = chDef.ArcRecTempEnabled;
        // Clamped to the range 1..200, so 0 becomes 1 and 250 becomes 200.
        if (chDef.ArcRecTemp < 1)
        {
            analyser.Settings.SampleIntervalSeconds = 1;
        }
        else if (chDef.ArcRecTemp > 200)
        {
            analyser.Settings.SampleIntervalSeconds = 200;
        }
        else
        {
            analyser.Settings.SampleIntervalSeconds = chDef.ArcRecTemp;
        }
        
        // Careful handling of the archive stream, we think that if stream is set to alternative then we have in mind this setting
        analyser.Settings.IsTracking = chDef.AllowChangeArchiveStream && chDef.UseAlternativeStream && chDef.ArchiveStreamType == StreamTypes.Alternative;
        analyser.Settings.IsBusy = chDef.IsUseOprimizedAnalyzeTemp;

        analyser.Settings.IsCloudUploadEnabled = chDef.SoundDetectorEnable && chDef.IsSoundOn;
        analyser.Settings.ArchiveDurationSeconds = chDef.SoundDetectorSettings.DetectionLevel;
        // Optimized analysis survives alongside analysts only when the single attached analyst is
        // one specific id, which switches analysis to I-frames only. Any other analyst, face
        // detection or interactive search cancels IsBusy.
        if (analyser.Settings.IsBusy && !chDef.IsCamMDEnabled && chDef.IsMotionDetectorEnabled)  
        {
            if (chDef.IsAttachedAnyAnalyst() || chDef.IsFaceDetectorEnabled || chDef.IsInteractiveSearchEnabled)
            { //Если подключен какой-либо аналитик
                if (chDef.AttachedAnalysts.Count == 1 && chDef.AttachedAnalysts[0].Equals(new Guid("A20F7DEA-F95E-4259-854D-85A2CC3D63D2")))
                {
                    analyser.Settings.IsStopRequested = true; //то все анализы только по iFrame
                }
                else analyser.Settings.IsBusy = false; //Код оптимизации отменяем
            }
        }

        //Зоны детекта
        if (chDef.Zones != null)
        {
            foreach (MDZoneDef z in chDef.Zones)
            {
                analyser.Settings.MotionZones.Add(new MDZone(z.Map, 10,z.MinObjWidth,z.MinObjHeight,z.ZoneId));
            }
        }


        //Вычисление сколько кадров в секунду надо брать от камеры
        CreateAnalyserDetermineAnalyzeTemp(chDef, analyser, analystsWantMaxTimeBetweenFrames);

        var sswfws = new List<ArchiveWriterStream>();

        // The first stream is always added, and it is null when there is no archive writer.
        // Reserved channels use the backup type.
        ArchiveWriterStream sswfw = GetArchiveFramesWriterStream(chDef, archiveWriter, archiveSynchronizing,
            isReserved ? ArchiveTypes.FlawAcceptingBackupOff : ArchiveTypes.FlawAcceptingMainArchive,
            analyser, replicationArchiveProvider);
        sswfws.Add(sswfw);

        // A replication stream is added only when the writer is connected.
        if (archiveWriter != null && archiveWriter.IsConnected)
        {
            ArchiveWriterStream sswfw2 = GetArchiveFramesWriterStream(chDef, archiveWriter, archiveSynchronizing, ArchiveTypes.ReplicationArchive, analyser, replicationArchiveProvider);
            sswfws.Add(sswfw2);
        }
        
        // The analyser passes itself as the recorder's ISchedulePlanner, so the recorder's
        // schedule checks come from IsSheduled and QueueLength.
        analyser._recorder = new ChannelFrameRecorder(analyser._antiFloodPolicy, archiveWriter, analyser._cameraDescription, new ReadOnlyCollection<ArchiveWriterStream>(sswfws), analyser._eventReceiver, analyser, chDef, analyser._syncAdapter, replicationArchiveProvider, channelsConfigReader, multiServerConfigReader, analyser.frameMetrics);


        //===== apply prev state ======
        if (savedState != null)
        {
            // An initiator whose end time is still ahead, with recording enabled outside AlwaysOn
            // mode, is restarted for the remaining milliseconds; an end 30 s ahead gives 30000.
            // Every other initiator is removed from savedState.
            List<Tuple<RecordInitiatorTypes, DateTime>> toApply = new List<Tuple<RecordInitiatorTypes, DateTime>>();
            DateTime now = DateTime.Now;
            foreach (var ri in savedState.RecordInitiators)
            {
                if (analyser.Settings.IsRecordingEnabled && analyser.Settings.ArchiveMode != ChannelArchiveModes.AlwaysOn && now < ri.Item2)
                {
                    TimeSpan diff = ri.Item2 -  now;
                    int durat = (int) diff.TotalMilliseconds;
                    analyser._recorder.SetRecordingState(ri.Item1, true, durat, false);
                }
                else
                    toApply.Add(ri);
            }
            foreach (Tuple<RecordInitiatorTypes, DateTime> ri in toApply)
            {
                // Removed in a second loop because changing the list during its own foreach would
                // invalidate the enumerator.
                savedState.RecordInitiators.Remove(ri);
            }
        }
        return analyser;
    }

    /// <summary>
    /// Returns null when there is no archive writer. Synchronizers for this archive type are
    /// created only when a replication factory is given.
    /// </summary>
    static ArchiveWriterStream GetArchiveFramesWriterStream(SecChannel chDef, IEventArchiveWriter archiveWriter, IReplicationFactory archiveSynchronizing, ArchiveTypes archiveType, ChannelAnalyser analyser, IReplicationArchiveProvider replicationArchiveProvider)
    {
        ArchiveWriterStream wr = null;
        if (archiveWriter != null)
        {
            wr = archiveWriter.OpenArchive(archiveType, chDef.Id); 
            if (archiveSynchronizing != null)
            {
                analyser._syncAdapter.TryCreateSynchronizers(chDef, archiveWriter, archiveSynchronizing, archiveType, ServerGateway.IsReplicationServer, replicationArchiveProvider);
            }
        }
        return wr;
    }


    /// <summary>
    /// Computes ReconnectDelaySeconds, which ConfigureDecoder uses as the decoding rate. Example,
    /// not busy with no explicit AnalyzeTemp: SampleIntervalSeconds 25 with ArcRecTempEnabled gives
    /// 10, IsDirty then gives 15, and an analyst limit of 40 ms gives 1000 / 40 = 25, which is
    /// above 15 and so wins. The result is clamped to 1..200.
    /// </summary>
    static void CreateAnalyserDetermineAnalyzeTemp(SecChannel chDef, ChannelAnalyser analyser, TimeSpan analystsWantMaxTimeBetweenFrames)
    {
        if (analyser.Settings.IsBusy)
        {
            if (chDef.MdConfigMode == MdConfigModes.Expert)
                analyser.Settings.IsStopRequested = chDef.UseOnlyIFrame;

            // I-frame-only analysis raises both thresholds to at least 4.
            if (analyser.Settings.IsStopRequested)
            {
                if (analyser.Settings.MotionThreshold < 4)
                    analyser.Settings.MotionThreshold = 4;
                if (analyser.Settings.ObjectThreshold < 4)
                    analyser.Settings.ObjectThreshold = 4;
            }

            // Busy channels use a fixed value of 5, before any analyst limit is applied.
            analyser.Settings.ReconnectDelaySeconds = 5; //такая настройка, чтобы оптимизация работала, 
        }
        else
        {
            analyser.Settings.IsStopRequested = false; //не задается
            if (chDef.IsUseAnalyzeTemp)
                analyser.Settings.ReconnectDelaySeconds = chDef.AnalyzeTemp;
            else
            {
                analyser.Settings.ReconnectDelaySeconds = analyser.Settings.SampleIntervalSeconds;
                if (analyser.Settings.ReconnectDelaySeconds > 10 || !chDef.ArcRecTempEnabled) //не указана или больше порога
                    analyser.Settings.ReconnectDelaySeconds = 10; //то ставим 10

                if (analyser.Settings.IsDirty)
                {
                    analyser.Settings.ReconnectDelaySeconds = 15;
                }
            }
        }

        if (analystsWantMaxTimeBetweenFrames != TimeSpan.MaxValue)
        {
            // Converts the analyst interval to a rate and only ever raises the value.
            double lim = 1000.0 / analystsWantMaxTimeBetweenFrames.TotalMilliseconds;
            if (lim > analyser.Settings.ReconnectDelaySeconds)
                analyser.Settings.ReconnectDelaySeconds = lim;

            analyser.Settings.IsPaused = true;
        }


        if (analyser.Settings.ReconnectDelaySeconds < 1)
        {
            analyser.Settings.ReconnectDelaySeconds = 1;
            return;
        }

        if (analyser.Settings.ReconnectDelaySeconds > 200) //максимально установленное значение
        {
            analyser.Settings.ReconnectDelaySeconds = 200;
        }
    }

    private static bool IsSoftwareMotionDetectorUsed(SecChannel secCh)
    {
        return secCh.IsMotionDetectorEnabled && !secCh.IsCamMDEnabled;
    }

    /// <summary>
    /// Метод освобождения ресурсов
    /// </summary>
    public void Dispose()
    {
        // _disposed makes repeated calls, including the one from the finalizer, do nothing. The
        // steps run in order: stop flag, sync adapter, indexator flush and dispose, frame source,
        // frame router, sound queue, sound detector, scheduler, analysts. An exception skips the
        // remaining steps and is logged. Finalization is suppressed either way.
        if (!_disposed)
        {
            _disposed = true;
            try
            {
                _stopRequested = true;
                _syncAdapter.Dispose();
                if (_indexator != null)
                {
                    _indexator.FlushPending();
                    _indexator.Dispose();
                }
                FrameSource db2 = FrameProvider;
                if (db2 != null)
                    db2.Dispose();

                _recorder.FrameRouter.Dispose();
                SoundFrameQueue.Clear();
                SoundFrameQueue.Dispose();

                SoundDetector.Dispose();

                _analystScheduler.Stop();
                // диспозиция аналитиков
                foreach (VideoAnalyst a in _analysts)
                {
                    a.Dispose();
                }

                // Clearing the list makes FireAnalystAndMovementEvents return early from now on.
                _analysts.Clear();
            }
            catch(Exception ex)
            {
                LogHost.LogException(ex, "");
            }
            finally
            {
                GC.SuppressFinalize(this);
            }
        }
    }
}
