/*
 * Drives per-camera handling of frames from the video server. Each encoded frame is logged at a
 * limited rate and counted, optionally run through the motion detector, and then handed to the
 * enabled video analysts together with the resulting motion map or null. A detected motion opens
 * or extends the archive and becomes motion, start/end and aggregated interval events through the
 * identifier, tracker and aggregator; a frame without motion winds those states down.
 * SyncMotionStatus is the other path, where the video analytics server decides motion and its
 * state is mirrored into the archive. ReleaseResources is needed at end of life because the
 * constructor subscribes to the server event receiver.
 */
using Gardalor;
using Gardalor.Analysis;
using Gardalor.RealTimeFrameProviding;
using System;
using System.Collections.Generic;
using Gardalor.Config;

internal class CameraFrameProcessor
{
    #region Private fields

    /// <summary>
    /// Read on every frame: RunMotionSearch and MotionDetectionEnabled together gate motion
    /// detection, and AlwaysCheckMotion feeds the detector's MotionEnabled.
    /// </summary>
    readonly AnalysisSettings _streamParameters;

    /// <summary>
    /// Ограничитель частоты записи сведений о кадрах в журнал
    /// </summary>
    readonly FloodLimiter _frameAnalytics;

    /// <summary>
    /// Архив камеры
    /// </summary>
    readonly MotionArchive _archiveLogic;

    /// <summary>
    /// Группа анализаторов камеры
    /// </summary>
    readonly AnalystGroup _eventArchiveLogic;

    /// <summary>
    /// Обработчик событий камеры
    /// </summary>
    readonly EventPublisher _eventGenerator;

    /// <summary>
    /// Детектор движения
    /// </summary>
    readonly AnalysedMotionDetector _motionDetector;

    /// <summary>
    /// Описание камеры
    /// </summary>
    readonly string _camDescription;

    /// <summary>
    /// Флаг, отправлено ли уже событие об отсутствии движения
    /// </summary>
    volatile bool _noMotionEventFired = false;

    /// <summary>
    /// Счетчик отстования анализаторов видеоаналитики
    /// </summary>
    private readonly PerformanceTracker _analyserPerformanceCounter;

    /// <summary>
    /// Helpers whose state carries over from frame to frame, so the order of calls in ProcessImage
    /// matters.
    /// </summary>
    readonly MotionIdentifier _motionPresenceGenerator;
    readonly MotionStartEndTracker _motionDetectedEventGenerator;
    readonly MotionEventAggregator _motionEventAggregator;
    readonly ServerControlledDetectionState _serverControlledState;
    readonly ServerRole _serverRole;

    /// <summary>
    /// Количество вызовов подряд без кадра (не более 10000);
    /// 10000 также означает, что сервер видеоаналитики недоступен
    /// </summary>
    public int IdleFrameCount { get; private set; }
    #endregion Private fields

    #region Static

    /// <summary>
    /// Shared by all instances and updated with Interlocked, so increments from processors on
    /// different threads are not lost.
    /// </summary>
    static int _framesAnalysed = 0;

    /// <summary>
    /// Количество кадров, проанализированных видеоаналитикой камеры
    /// </summary>
    public static int FramesAnalysed => _framesAnalysed;

    #endregion

    public CameraFrameProcessor(SecChannel chDef, 
        AnalysisSettings parameters, 
        FloodLimiter frameAnalysedLogger, 
        MotionArchive archiveLogic, 
        EventPublisher eventGenerator, 
        AnalysedMotionDetector motionDetector, 
        IReadOnlyList<VideoAnalyst> enabledAnalysts, 
        string camDescription, 
        ServerEventReceiver serverEventReceiver,
        PerformanceTracker analyserPerformanceCounter, 
        ServerRole serverRole, 
        IReadOnlyDictionary<Guid, BaseVideoAnalyst> baseAnalysts)
    {
        _streamParameters = parameters;
        _frameAnalytics = frameAnalysedLogger;
        _archiveLogic = archiveLogic;
        _eventGenerator = eventGenerator;
        _motionDetector = motionDetector;
        _camDescription = camDescription;
        _serverRole = serverRole;

        // Built from the enabled analysts and the base analysts dictionary; if it ends up empty,
        // the analyst step does nothing for each frame.
        _eventArchiveLogic = new AnalystGroup();
        _eventArchiveLogic.Init(enabledAnalysts, baseAnalysts);

        _motionPresenceGenerator = new MotionIdentifier();
        _analyserPerformanceCounter = analyserPerformanceCounter;
        _motionDetectedEventGenerator = new MotionStartEndTracker(chDef.MotionStartEndEventEnabled);
        _motionEventAggregator = new MotionEventAggregator();
        // Subscribes to the receiver's NewEvent for chDef.Id; disposing it in ReleaseResources
        // detaches that handler.
        _serverControlledState = new ServerControlledDetectionState(serverEventReceiver, chDef.Id);

    }

    /// <summary>
    /// Метод обработки нового кадра, полученного от видеосервера
    /// </summary>
    /// <param name="frame">Только что полученный кадр</param>
    public void ProcessFrame(IFrameMetadata frame)
    {
        if (frame == null)
        {
            // Stops at 10000 instead of growing, so 10000 also serves as the 'server unavailable'
            // mark that SyncMotionStatus sets; e.g. 10005 empty calls in a row still leave 10000.
            if (IdleFrameCount < 10000)
                IdleFrameCount++;

            return;
        }

        // Any non-null frame counts as activity, even one dropped just below.
        IdleFrameCount = 0;

        // Frames stamped at or before FrameRateLimits.MinTimestamp are dropped before logging or
        // counting.
        if (frame.Timestamp <= FrameRateLimits.MinTimestamp)
            return;

        // в дебаг продублируем информацию о том, какие кадры мы получаем
        if (!(frame is IEncodedFrame img))
            return;

        // Frames that are not IEncodedFrame were returned above without being counted or analysed.
        string info = $"srcId={img.ChannelId}, " +
                      $"encFormat={img.EncodingFormat}, " +
                      $"camDescr={_camDescription}";

        _frameAnalytics.LogDbgIfNotAllowed("FrameAnalysed", info, false);

        // Null-conditional because the tracker may be passed as null.
        _analyserPerformanceCounter?.IncreaseCounter();

        // счетчик обработанных кадров
        System.Threading.Interlocked.Increment(ref _framesAnalysed);

        // Stays null when motion search is off; the analysts then receive a null map and no motion
        // events are produced or drained.
        MotionMap mm = null;

        if (_streamParameters.RunMotionSearch && _streamParameters.MotionDetectionEnabled)
            mm = ProcessImage(img);

        // Analysts run for every encoded frame after motion handling, so they see this frame's
        // map.
        ProcessImage(img, mm);
    }

    public void ReleaseResources()
    {
        // Disposing _serverControlledState detaches its NewEvent handler; the aggregator's Dispose
        // stops its timer.
        _motionEventAggregator?.Dispose();
        _serverControlledState?.Dispose();
        _eventArchiveLogic?.FreeResources();
    }

    MotionMap ProcessImage(IEncodedFrame image)
    {
        var isAnalysable = FrameFlags.IsAnalysable(image.EncodingFormat);

        // Rewritten before each GetMotionMap call: true only if AlwaysCheckMotion is set and the
        // encoding format is analysable.
        _motionDetector.MotionEnabled = _streamParameters.AlwaysCheckMotion && isAnalysable;
        var motionMap = _motionDetector.GetMotionMap(image);
        var eventTime = image.Timestamp;

        // A null map is handled the same as a map without motion.
        if (motionMap != null && motionMap.MotionExists)
        {
            _archiveLogic.OpenArchiveStreamIfNeeded(eventTime);
            _noMotionEventFired = false;

            //Определяем состояние обнаружения движения серверной камеры
            var motions = MotionMapHelper.FindMotions(motionMap, _motionDetector.Zones);

            //Генерируем начальные и конечные события обнаружения движения на уровне серверной камеры
            _motionPresenceGenerator.Acquaint(motions);

            // The tracker only queues start/end events here; they are published by the drain loop
            // at the end of this method.
            _motionDetectedEventGenerator.HandleMotion(motions);
            // Only the first motion after a closed interval starts a new one and arms the 300 s
            // timer; later calls just cancel a pending no-motion gap.
            _motionEventAggregator.OnMotionDetected(eventTime);

            // Read after Acquaint, so the id reflects this frame's motions.
            var id = _motionPresenceGenerator.GetId();

            _eventGenerator.FireNewChannelEvent(new MotionDetectionEvent(image.Id, 
                                                                         eventTime, 
                                                                         MotionMapHelper.HasBrightMotion(motionMap), 
                                                                         MotionMapHelper.HasColorMotion(motionMap), 
                                                                         MotionMapHelper.HasMotion(motionMap),
                                                                         motionMap.Width, 
                                                                         motionMap.Height, 
                                                                         motionMap.ColorMap, 
                                                                         id));

            // Runs once per motion frame, after the event is fired.
            _archiveLogic.UpdateArchivingDuration();
        }
        else
        {
            _motionDetectedEventGenerator.HandleLastMotionTime(eventTime);
            // The interval is closed at the first no-motion time only once TimeChecker reports the
            // 3000 ms gap as elapsed; until then a new motion keeps the interval open.
            _motionEventAggregator.OnNoMotionDetected(eventTime);

            _archiveLogic.UpdateLastMotionDescriptor(eventTime);

            //Если раньше не посылали или серверной камере разрешено формировать событие NoMotionDetectionEvent на уровне видеосервера, 
            //отправим серверное событие об отсутстии движения
            if (!_noMotionEventFired ||
                _serverRole == ServerRole.VideoAnalytic)
            {
                // Sent once per motion-free run, because _noMotionEventFired is cleared only by a
                // motion frame; with ServerRole.VideoAnalytic it is sent on every motion-free
                // frame.
                var stopEvent = new NoMotionDetectionEvent(image.Id, image.Timestamp);
                _eventGenerator.FireNewChannelEvent(stopEvent);
                _noMotionEventFired = true;
            }
        }

        //Генерируем события движения
        foreach (var rawEvent in _motionDetectedEventGenerator.GetMotionEvents())
        {
            // Drained on every call, with or without motion, so tracker events are published on
            // the frame that produced them.
            _eventGenerator.FireNewChannelEvent(rawEvent);
        }

        // Also returns intervals closed by the aggregator's timer on its own thread; these wait in
        // the list until the next frame passes here.
        foreach (var motionDetectedEvent in _motionEventAggregator.GetLastsMotionDetectedEventsAndClear())
        {
            _eventGenerator.FireNewChannelEvent(motionDetectedEvent);
        }

        return motionMap;
    }

    public void SyncMotionStatus()
    {
        // When the server has not reported for this camera within 30 s, or has disconnected it,
        // IdleFrameCount is pinned at 10000 as the unavailable mark.
        if (!_serverControlledState.IsServerAlive)
        {
            IdleFrameCount = 10000;
            return;
        }

        // A live server counts as activity, the same as a received frame.
        IdleFrameCount = 0;

        var isMotionDetected = _serverControlledState.IsMotionActive;
        // Both values come from the last motion or no-motion event received for this camera.
        var motionEventTime = _serverControlledState.LastMotionDetectedServerTime;

        if (isMotionDetected)
        {
            _archiveLogic.OpenArchiveStreamIfNeeded(motionEventTime);
            _archiveLogic.UpdateArchivingDuration();
        }
        else
        {
            _archiveLogic.UpdateLastMotionDescriptor(motionEventTime);
        }
    }

    private void ProcessImage(IEncodedFrame image, MotionMap motionMap)
    {
        // With no analysts enabled, the group is not called at all.
        if (_eventArchiveLogic.Count == 0)
            return;

        // Null when the frame does not implement IFrameImage; the group receives it as it is.
        var vibeImage = image as IFrameImage;

        _eventArchiveLogic.ProcessImage(image, vibeImage, motionMap, _motionDetector);
    }
}
