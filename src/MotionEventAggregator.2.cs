using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Формирует события MotionDetectedEvent (интервалы движения)
/// по сообщениям о начале и окончании обнаружения движения.
/// </summary>
internal class MotionEventAggregator : IDisposable
{
    #region private consts

    //Сколько проходит времени после формирования сообщения об обнаружении движения до того момента,
    //как в случае отсутствия данных от видеосервера будет сгенерирован задний конец движения.
    //Это нужно при потере связи с видеосервером, когда у нас уже было зафиксировано обнаружение
    //движения для серверной камеры.
    private const double BackEndMotionGenerationTimeout = 300_000;

    //Сколько проходит времени после формирования сообщения об окончании обнаружения движения до того момента,
    //как начнется формирование события об обнаружении движения.
    //Это нужно, чтобы не было слишком больших перерывов между интервалами движений и не происходило их разделения.
    private const double InfickingFrontMotionTimeout = 3_000;

    #endregion private consts

    #region private fields

    /// <summary>
    /// Флаг вычисляется на основании формирования сообщений MotionDetectionEvent и NoMotionDetectionEvent
    /// </summary>
    private bool _isRemoteMotionDetected;

    /// <summary>
    /// Флаг отработки события об обнаружении движения серверной камерой
    /// </summary>
    private bool _isMotionDetectionEventProcessedOnce;

    private bool _isDisposed;

    private readonly object _motionEventsSyncRoot = new object();

    private readonly List<MotionDetectedEvent> _motionDetectedEvents = new List<MotionDetectedEvent>();

    /// <summary>
    /// AutoReset is true, so while motion stays open with no end it fires again every 300 s and
    /// adds a further 300 s interval each time.
    /// </summary>
    private readonly System.Timers.Timer _backEndMotionGenerationTimer = new System.Timers.Timer(BackEndMotionGenerationTimeout);

    private DateTime _lastMotionDetectedTime = DateTime.MinValue;

    /// <summary>
    /// Время последнего сообщения об окончании обнаружения движения на видеосервере
    /// </summary>
    private DateTime _lastNoMotionDetectedTime = DateTime.MinValue;
    #endregion private fields

    #region .ctor, Dispose

    public MotionEventAggregator()
    {
        _backEndMotionGenerationTimer.AutoReset = true;
        _backEndMotionGenerationTimer.Enabled = false;
        _backEndMotionGenerationTimer.Elapsed += _backEndMotionGenerationTimer_Elapsed;
    } 

    public void Dispose()
    {
        if (_isDisposed)
            return;

        _isDisposed = true;

        _backEndMotionGenerationTimer.Stop();
        _backEndMotionGenerationTimer.Dispose();
    }

    #endregion .ctor, Dispose

    #region event handling

    public void HandleRawEvent(RawEvent rawEvent)
    {
        lock (_motionEventsSyncRoot)
        {
            // Types are matched with is here, unlike the GUID check in
            // ServerControlledDetectionState, so subclasses are also accepted.
            if (rawEvent is MotionDetectionEvent)
                OnMotionDetected(rawEvent.EventTime);
            else if (rawEvent is NoMotionDetectionEvent)
                OnNoMotionDetected(rawEvent.EventTime);
        }
    }

    public IEnumerable<MotionDetectedEvent> GetLastsMotionDetectedEventsAndClear()
    {
        lock (_motionEventsSyncRoot)
        {
            // Returns a copy, so callers may enumerate it after the lock is released.
            if (!_motionDetectedEvents.Any())
                return Enumerable.Empty<MotionDetectedEvent>();

            var result = _motionDetectedEvents.ToList();
            _motionDetectedEvents.Clear();

            return result;
        }
    }

    /// <summary>
    /// На случай потери данных от видеосервера формирование заднего
    /// фронта обнаужения движения по данным таймеру, начиная от начала движения + таймаут. 
    /// </summary>
    private void _backEndMotionGenerationTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        lock (_motionEventsSyncRoot)
        {
            // The end is the start plus 300 s; GenerateMotionDetectedEvent then moves the start to
            // that end, so repeated ticks yield back-to-back intervals, e.g. 0–300 s, then 300–600
            // s.
            var endTime = _lastMotionDetectedTime.AddMilliseconds(BackEndMotionGenerationTimeout);
            GenerateMotionDetectedEvent(endTime);
        }
    }

    public void OnMotionDetected(DateTime eventTime)
    {
        lock (_motionEventsSyncRoot)
        {
            // Any motion cancels a pending quiet period, so the 3 s wait restarts from the next
            // no-motion.
            _isRemoteMotionDetected = false;

            // Only the first motion of an interval sets the start time and starts the timer; later
            // motion leaves both unchanged.
            if (_isMotionDetectionEventProcessedOnce)
                return;

            _isMotionDetectionEventProcessedOnce = true;
            _lastMotionDetectedTime = eventTime;

            _backEndMotionGenerationTimer.Start();
        }
    }

    /// <summary>
    /// No-motion before any motion is ignored. The interval is closed only once no-motion has
    /// lasted InfickingFrontMotionTimeout from its first report, and the end time is that first
    /// report. For example, quiet at 10.0 s and still quiet at 13.0 s closes the interval with end
    /// 10.0 s.
    /// </summary>
    public void OnNoMotionDetected(DateTime eventTime)
    {
        lock (_motionEventsSyncRoot)
        {
            if (!_isMotionDetectionEventProcessedOnce)
                return;

            if (!_isRemoteMotionDetected)
            {
                _isRemoteMotionDetected = true;
                _lastNoMotionDetectedTime = eventTime;
            }

            if (!TimeChecker.IsTimeElapsed(eventTime, _lastNoMotionDetectedTime, InfickingFrontMotionTimeout, true))
                return;

            // The flag is cleared before the event is added, so the next motion opens a new
            // interval with a new start.
            _isMotionDetectionEventProcessedOnce = false;
            _backEndMotionGenerationTimer.Stop();
            GenerateMotionDetectedEvent(_lastNoMotionDetectedTime);
        }
    }

    private void GenerateMotionDetectedEvent(DateTime endMotionTimeUtc)
    {
        MotionDetectedEvent motionDetectedEvent = new MotionDetectedEvent
        {
            EventTime = _lastMotionDetectedTime,
            EndMotionTimeUtc = endMotionTimeUtc
        };

        // The start is moved to the end so that a later timer-made interval follows on without a
        // gap.
        _lastMotionDetectedTime = endMotionTimeUtc;
        _motionDetectedEvents.Add(motionDetectedEvent);
    }

    #endregion event handling
}
