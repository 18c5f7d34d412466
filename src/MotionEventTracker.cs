/*
 * Turns per-channel motion samples into start and end events. Each Update clears and refills the
 * started and ended lists, and HandleNoMotion refills the ended list and clears the started one,
 * so GetMotionEvents must be read before the next call. A channel starts when a positive-level
 * sample arrives after its last end while inactive. It ends when a checked time is more than three
 * seconds past its last motion. HandleRawEvent feeds the same logic from detector events; a
 * disabled tracker keeps state but yields nothing.
 */
using System;
using System.Collections.Generic;

internal class MotionEventTracker
{
    #region Поля

    private static readonly TimeSpan MotionEndDelay = TimeSpan.FromSeconds(3);

    /// <summary>
    /// Samples from the latest Update; HandleNoMotion re-checks only the channels in this batch.
    /// </summary>
    private MotionSample[] _lastSamples;

    private readonly bool _isEnabled;
    private readonly Dictionary<Guid, ChannelState2> _channels = new Dictionary<Guid, ChannelState2>();
    private readonly List<Guid> _startedChannels = new List<Guid>();
    private readonly List<Guid> _endedChannels = new List<Guid>();

    #endregion // Поля

    public MotionEventTracker(bool isEnabled)
    {
        _isEnabled = isEnabled;
    }

    public void Update(MotionSample[] samples)
    {
        _lastSamples = samples;
        _startedChannels.Clear();
        _endedChannels.Clear();

        foreach (var update in samples)
        {
            bool isMotion = update.MotionLevel > 0;
            DateTime utcUpdateTime = update.Time.ToUniversalTime();
            Guid channelId = update.ChannelId;
            ChannelState2 motionData = GetChannelState(channelId);

            if (isMotion)
            {
                // A new channel has every time at DateTime.MinValue, so its first motion sample
                // always starts motion; while active, further samples only extend it.
                if (utcUpdateTime > motionData.MotionEndTime && !motionData.IsMotionActive)
                {
                    motionData.MotionStartTime = utcUpdateTime;
                    _startedChannels.Add(channelId);
                }

                // Every motion sample pushes the end deadline forward, whether or not it began a
                // new motion.
                motionData.LastMotionTime = utcUpdateTime;
            }
            else
            {
                CheckMotionEnd(utcUpdateTime, update, motionData);
            }
        }
    }

    private ChannelState2 GetChannelState(Guid channelId)
    {
        ChannelState2 channelData;

        // Channel state is created on first sight and kept for the tracker's lifetime.
        if (!_channels.TryGetValue(channelId, out channelData))
        {
            channelData = new ChannelState2();
            _channels[channelId] = channelData;
        }

        return channelData;
    }

    /// <summary>
    /// Checks every channel from the last batch against the given time; the started list is cleared
    /// afterwards, so a following GetMotionEvents reports only endings.
    /// </summary>
    public void HandleNoMotion(DateTime time)
    {
        _endedChannels.Clear();

        if (_lastSamples == null) return;

        foreach (var update in _lastSamples)
        {
            var channelId = update.ChannelId;
            var channelData = GetChannelState(channelId);

            CheckMotionEnd(time, update, channelData);
        }

        _startedChannels.Clear();
    }

    public void HandleRawEvent(Gardalor.RealTimeFrameProviding.RawEvent rawEvent)
    {
        if (rawEvent is Gardalor.RealTimeFrameProviding.NoMotionDetectionEvent)
        {
            HandleNoMotion(rawEvent.EventTime);
        }

        var moveEvent = rawEvent as Gardalor.RealTimeFrameProviding.MotionDetectionEvent;
        if (moveEvent != null)
        {
            // Detection events are stamped with the current UTC time and level 1, so they always
            // count as motion for the zone id used as channel.
            var evt = new MotionSample
            {
                Time = DateTime.UtcNow,
                IsDetected = true,
                ChannelId = moveEvent.ZoneId,
                MotionLevel = 1
            };
            var updates = new[] { evt };
            // Update replaces _lastSamples with this single sample, so a later HandleNoMotion
            // checks only this zone.
            Update(updates);
        }
    }

    private void CheckMotionEnd(DateTime time, MotionSample sample, ChannelState2 state)
    {
        // With last motion at 10:00:00, a check at 10:00:04 ends motion and one at 10:00:02 does
        // not; an already ended channel is not reported again.
        if (time > state.LastMotionTime + MotionEndDelay && state.IsMotionActive)
        {
            state.MotionEndTime = time;
            _endedChannels.Add(sample.ChannelId);
        }
    }

    public IEnumerable<Gardalor.RealTimeFrameProviding.RawEvent> GetMotionEvents()
    {
        // The lists are read lazily, so enumeration has to finish before the next Update or
        // HandleNoMotion clears them.
        if (!_isEnabled) yield break;

        foreach (var id in _startedChannels)
            yield return new Gardalor.RealTimeFrameProviding.MotionStartEvent(id);

        foreach (var id in _endedChannels)
        {
            var rawEvent = new Gardalor.RealTimeFrameProviding.MotionEndEvent(id);
            // The end event's time is moved back by three seconds from the value its constructor
            // gives it.
            rawEvent.EventTime = rawEvent.EventTime - MotionEndDelay;
            yield return rawEvent;
        }
    }

    /// <summary>
    /// Per-channel timestamps; whether motion is active is derived from them rather than stored.
    /// </summary>
    private class ChannelState2
    {
        #region Поля

        private DateTime _lastMotionTime;
        private DateTime _motionStartTime;
        private DateTime _motionEndTime;

        #endregion // Поля

        #region Свойства

        public DateTime LastMotionTime
        {
            get { return _lastMotionTime; }
            set { _lastMotionTime = value; }
        }

        public DateTime MotionStartTime
        {
            get { return _motionStartTime; }
            set { _motionStartTime = value; }
        }

        public DateTime MotionEndTime
        {
            get { return _motionEndTime; }
            set { _motionEndTime = value; }
        }

        public bool IsMotionActive
        {
            // True from a start until an end time at or after it is set.
            get { return MotionEndTime < MotionStartTime; }
        }

        #endregion // Свойства
    }
}
