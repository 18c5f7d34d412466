/*
 * Collects frame-rate, bitrate and picture-size statistics for each stream of one channel and
 * hands out snapshots of them. ChannelStatisticsCollector keeps one StreamStatisticCollector per
 * ChannelStreamTypes, created on the first update for that type. All updates and reads go through
 * a single lock. StreamStatisticCollector's internal methods have no lock of their own and rely on
 * that one. GetStatistics turns each collector's current StreamStatistics into a ChannelStatistics
 * keyed by stream type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Gardalor.Frames;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;
using Gardalor.RealTimeFrameProviding.Statistics;
using Gardalor.Util;

// ReSharper disable once CheckNamespace
namespace Gardalor.RealTimeFrameProviding.Statistics
{
    public class ChannelStatisticsCollector
    {
        #region members

        /// <summary>
        /// One lock guards both the dictionary and the state inside every collector it holds.
        /// </summary>
        private readonly object _lockObject = new object();

        private readonly Dictionary<ChannelStreamTypes, StreamStatisticCollector> _streamStatisticsCollectors =
            new Dictionary<ChannelStreamTypes, StreamStatisticCollector>();

        #endregion


        #region methods

        public void UpdateStreamStatistic(
            ChannelStreamTypes streamTypes,
            DateTime frameUtc,
            RawFrameWrapper rawFrameWrapper
        )
        {
            lock (_lockObject)
            {
                // Update runs while the lock is held, so frames for the same stream never
                // interleave inside the collector's statistics objects.
                GetOrAddStreamStatisticCollector(streamTypes)
                    .Update(frameUtc, rawFrameWrapper);
            }
        }

        public void UpdateStreamSize(ChannelStreamTypes streamType, StreamSizeStatistic streamSize)
        {
            lock (_lockObject)
            {
                GetOrAddStreamStatisticCollector(streamType)
                    .UpdateStreamSize(streamSize);
            }
        }

        public ChannelStatistics GetStatistics()
        {
            lock (_lockObject)
            {

                    // The ChannelStatistics constructor enumerates this Select at once, so every
                    // StreamStatistics is built under the lock. The result is a consistent
                    // snapshot that later updates do not change.
                    return new ChannelStatistics(_streamStatisticsCollectors
                            .Select(itemCollector => itemCollector.Value.StreamStatistics));
            }
        }
        #endregion

        #region internals

        private StreamStatisticCollector GetOrAddStreamStatisticCollector(ChannelStreamTypes streamTypes)
        {
            // C# lock is reentrant for the same thread, so taking it again when called from the
            // already-locked public methods does not block.
            lock (_lockObject)
            {
                if (!_streamStatisticsCollectors.TryGetValue(streamTypes, out var streamStatisticCollector))
                {
                    streamStatisticCollector = new StreamStatisticCollector(streamTypes);
                    // Entries are only ever added here and never removed, so a stream type stays
                    // in every later snapshot once it has been seen.
                    _streamStatisticsCollectors.Add(streamTypes, streamStatisticCollector);
                }

                return streamStatisticCollector;
            }
        }

        #endregion
    }

    [Serializable]
    [GardalorSerializable]
    public class ChannelStatistics
    {
        #region members

        [OptionalField] private readonly Dictionary<ChannelStreamTypes, StreamStatistics> _statistics =
            new Dictionary<ChannelStreamTypes, StreamStatistics>();

        #endregion


        #region constructors

        public ChannelStatistics(IEnumerable<StreamStatistics> streamsStatisticses)
        {
            foreach (StreamStatistics streamStatistics in streamsStatisticses)
            {
                // Dictionary.Add throws on a duplicate stream type. Input from the collector's
                // dictionary has unique keys.
                _statistics
                    .Add(streamStatistics.StreamType, streamStatistics);
            }
        }

        #endregion

        #region methods

        public bool TryGetStreamStatistics(ChannelStreamTypes channelStreamTypes,
            out StreamStatistics streamStatistics)
        {
            return _statistics
                .TryGetValue(channelStreamTypes, out streamStatistics);
        }

        #endregion

        #region properties

        /// <summary>
        /// Returns a new list on each call, so changing it does not affect the stored statistics.
        /// </summary>
        public List<ChannelStreamTypes> ChannelStreamTypesList => _statistics.Keys.ToList();

        #endregion
    }

    public class StreamStatisticCollector
    {
        #region members

        /// <summary>
        /// The same 30000 ms value sets the window for the independent-frame statistics and the
        /// freshness check in AvgGovRateMs.
        /// </summary>
        private const int GovStatisticsAnalizeWindowMs = 30000;

        private readonly FlowPerSecondStatistics _frameBitrateStatistics = new FlowPerSecondStatistics(10000,
            100000);

        private readonly FlowPerSecondStatistics _govBitrateStatistics = new FlowPerSecondStatistics(
            GovStatisticsAnalizeWindowMs,
            100000);

        private readonly DateTimeFlowStatistics _frameRateStatistics = new DateTimeFlowStatistics(5000, 5);

        private readonly DateTimeFlowStatistics _govRateStatistics =
            new DateTimeFlowStatistics(GovStatisticsAnalizeWindowMs,
                5);

        private readonly FlowPerSecondStatistics _avgFrameBitrate5Sec = new FlowPerSecondStatistics(5000,
            5000); // хранит данные за 5 сек. и обновляет раз в 5 сек.

        private StreamSizeStatistic _streamSizeStatistic = new StreamSizeStatistic();

        #endregion


        #region constructors

        internal StreamStatisticCollector(ChannelStreamTypes streamType)
        {
            StreamType = streamType;
        }

        #endregion

        #region methods

        internal void Update(DateTime frameUtc, RawFrameWrapper rawFrameWrapper)
        {
            // Size is the length of the undecoded frame data, so all bitrate figures count that
            // raw data.
            int size = rawFrameWrapper.UndecodedRefData.Length;

            _frameRateStatistics.Add(frameUtc);
            _frameBitrateStatistics.AddValueToFlow(size);
            _avgFrameBitrate5Sec.AddValueToFlow(size);
            // Dependent frames count only toward the frame statistics. Every other frame also
            // feeds the gov statistics, which therefore track how often independent frames arrive.
            if (rawFrameWrapper.IsDependentFrame())
                return;

            _govRateStatistics.Add(frameUtc);
            _govBitrateStatistics.AddValueToFlow(size);
        }

        internal void UpdateStreamSize(StreamSizeStatistic streamSizeStatistic)
        {
            _streamSizeStatistic = streamSizeStatistic;
        }

        #endregion

        public ChannelStreamTypes StreamType { get; private set; }

        #region properties

        /// <summary>
        /// Builds a new StreamStatistics on every read, so callers get a snapshot rather than a
        /// live view.
        /// </summary>
        internal StreamStatistics StreamStatistics
            =>
                new StreamStatistics(StreamType,
                    AvgFrameRateMs,
                    AvgGovRateMs,
                    AvgFrameBitrate,
                    AvgGovBitrate,
                    AvgFrameBitrate5Sec,
                    _streamSizeStatistic);

        /// <summary>
        /// When IsStatisticsActual(5000) is false the rate is reported as null instead of the
        /// stored Avg.
        /// </summary>
        private double? AvgFrameRateMs => _frameRateStatistics.IsStatisticsActual(5000) ? _frameRateStatistics.Avg : new double?();

        private double? AvgGovRateMs
            => _govRateStatistics.IsStatisticsActual(GovStatisticsAnalizeWindowMs)
                ? _govRateStatistics.Avg : new double?();

        /// <summary>
        /// The bitrate values are passed through from FlowPerSecond with no freshness check here.
        /// </summary>
        private double? AvgFrameBitrate => _frameBitrateStatistics.FlowPerSecond;

        private double? AvgGovBitrate => _govBitrateStatistics.FlowPerSecond;

        private double? AvgFrameBitrate5Sec => _avgFrameBitrate5Sec.FlowPerSecond;

        #endregion
    }
}
