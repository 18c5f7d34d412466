/*
 * Turns per-frame motion and no-motion signals into MotionDetectedEvent spans, each with a start
 * and an end time. The first motion opens a span and starts a 300 s auto-reset timer. While motion
 * continues, each timer tick closes a span and starts the next. No-motion must persist 3000 ms by
 * frame time before the span closes, and the end time is when the silence began. Finished spans
 * queue until GetLastsMotionDetectedEventsAndClear drains them. All state is guarded by _syncRoot
 * because the timer fires on another thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Gardalor.RealTimeFrameProviding;

internal class MotionEventAggregator : IDisposable
{
    private const double MaxMotionDurationMs = 300000.0;
    private const double NoMotionDelayMs = 3000.0;
    private bool _motionActive;
    private bool _noMotionPending;
    private bool _disposed;
    private readonly object _syncRoot = new object();
    private readonly List<MotionDetectedEvent> _motionDetectedEvents = new List<MotionDetectedEvent>();
    private readonly Timer _timer = new Timer(MaxMotionDurationMs);
    private DateTime _motionStartTime = DateTime.MinValue;
    private DateTime _noMotionStartTime = DateTime.MinValue;

    public MotionEventAggregator()
    {
        _timer.AutoReset = true;
        _timer.Enabled = false;
        _timer.Elapsed += OnTimerElapsed;
    }

    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        _disposed = true;
        _timer.Stop();
        _timer.Dispose();
    }

    public void OnMotionDetected(DateTime time)
    {
        lock (_syncRoot)
        {
            // Any motion cancels a pending silence, so gaps shorter than 3000 ms don't split a
            // span.
            _noMotionPending = false;
            if (_motionActive)
            {
                return;
            }

            _motionActive = true;
            _motionStartTime = time;
            _timer.Start();
        }
    }

    public void OnNoMotion(DateTime time)
    {
        lock (_syncRoot)
        {
            if (!_motionActive)
            {
                return;
            }

            if (!_noMotionPending)
            {
                _noMotionPending = true;
                _noMotionStartTime = time;
            }

            // Example: silence begins at t=10 s. The span closes on the first no-motion frame that
            // IsTimeOver judges 3000 ms past 10 s, and its end time is 10 s, not that later
            // frame's time.
            if (!TimeSpanComparer.IsTimeOver(time, _noMotionStartTime, NoMotionDelayMs, true))
            {
                return;
            }

            _motionActive = false;
            _timer.Stop();
            AddMotionDetectedEvent(_noMotionStartTime);
        }
    }

    public void HandleRawEvent(RawEvent rawEvent)
    {
        lock (_syncRoot)
        {
            // The lock is re-entrant, so the called methods can take it again on this thread.
            if (rawEvent is MotionDetectionEvent)
            {
                OnMotionDetected(rawEvent.EventTime);
            }
            else if (rawEvent is NoMotionDetectionEvent)
            {
                OnNoMotion(rawEvent.EventTime);
            }
        }
    }

    public IEnumerable<MotionDetectedEvent> GetLastsMotionDetectedEventsAndClear()
    {
        lock (_syncRoot)
        {
            if (!_motionDetectedEvents.Any())
            {
                return Enumerable.Empty<MotionDetectedEvent>();
            }

            // A copy is returned so the caller iterates outside the lock.
            List<MotionDetectedEvent> result = _motionDetectedEvents.ToList();
            _motionDetectedEvents.Clear();
            return result;
        }
    }

    private void OnTimerElapsed(object sender, ElapsedEventArgs e)
    {
        lock (_syncRoot)
        {
            // Example: motion starts at 12:00:00. Ticks yield spans 12:00:00–12:05:00, then
            // 12:05:00–12:10:00, because each span moves the start forward.
            DateTime endTime = _motionStartTime.AddMilliseconds(MaxMotionDurationMs);
            AddMotionDetectedEvent(endTime);
        }
    }

    private void AddMotionDetectedEvent(DateTime endTime)
    {
        MotionDetectedEvent item = new MotionDetectedEvent
        {
            EventTime = _motionStartTime,
            EndMotionTimeUtc = endTime
        };
        // The next span, from a tick or a silence, continues from this end time.
        _motionStartTime = endTime;
        _motionDetectedEvents.Add(item);
    }
}
