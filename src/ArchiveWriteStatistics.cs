/*
 * Tracks how many bytes each channel and media type writes to the archive and reports that rate in
 * megabits per second. The per-key statistics live in a ConcurrentDictionary and are created on
 * the first write for a key. A key never written, or one whose statistics have no rate yet, reads
 * as 0.
 */
using System;
using System.Collections.Concurrent;
using Gardalor.NewArchive;
using Gardalor.Util;

public class ArchiveWriteStatistics
{
    /// <summary>
    /// Used for both constructor arguments of every FlowPerSecondStatistics instance created here.
    /// </summary>
    private const int StatisticsInterval = 5000;

    private readonly ConcurrentDictionary<StatisticsKey, FlowPerSecondStatistics>
        _writeToArchiveStatisticBytes = new ConcurrentDictionary<StatisticsKey, FlowPerSecondStatistics>();

    /// <summary>
    /// A value key over channel and media type. It overrides Equals and GetHashCode so that the new
    /// key built on each call finds the entry made by an earlier call.
    /// </summary>
    private class StatisticsKey
    {
        private readonly Guid _channelId;
        private readonly MediaTypes _mediaType;

        public StatisticsKey(Guid channelId, MediaTypes mediaType)
        {
            this._channelId = channelId;
            this._mediaType = mediaType;
        }

        private bool Equals(StatisticsKey other)
        {
            return _channelId.Equals(other._channelId)
                           && _mediaType == other._mediaType;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((StatisticsKey) obj);
        }

        public override int GetHashCode()
        {
            return (_channelId.GetHashCode() * 397) ^ (int) _mediaType;
        }
    }

    public void AddWrittenBytes(Guid channelId, MediaTypes mediaType, int bytes)
    {
        var key = new StatisticsKey(channelId, mediaType);

        // GetOrAdd may run the factory more than once when threads race, but only one instance is
        // stored and returned, so all bytes land in the same statistics.
        _writeToArchiveStatisticBytes
            .GetOrAdd(
            key,
                newKey => new FlowPerSecondStatistics(StatisticsInterval, StatisticsInterval))
            .AddValueToFlow(bytes);
    }

    public double GetWriteMegabitsPerSecond(Guid channelId, MediaTypes mediaType)
    {
        var key = new StatisticsKey(channelId, mediaType);
        FlowPerSecondStatistics statistics;
        if (_writeToArchiveStatisticBytes.TryGetValue(key, out statistics))
        {
            double? flowPerSecond = statistics.FlowPerSecond;
            if (!flowPerSecond.HasValue)
            {
                return 0;
            }

            // Converts bytes per second to megabits: the value is multiplied by 8 and divided by
            // 1024 twice, so 131072 bytes/s gives 1.0.
            return flowPerSecond.Value * 8 / 1024 / 1024;
        }

        return 0;
    }
}
