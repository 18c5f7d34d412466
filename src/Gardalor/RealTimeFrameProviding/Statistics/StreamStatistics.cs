using System;
using Gardalor.IpDevices;

namespace Gardalor.RealTimeFrameProviding.Statistics
{
    /// <summary>
    /// A snapshot of one stream's statistics (StreamStatisticCollector): mean interval between
    /// frames and between key frames in ms, bitrates per second and the picture size. A value
    /// that is not current is null.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class StreamStatistics
    {
        private readonly StreamSizeStatistic _streamSize;

        public StreamStatistics(ChannelStreamTypes streamType, double? avgFrameRateMs, double? avgGovRateMs,
            double? avgFrameBitrate, double? avgGovBitrate, double? avgFrameBitrate5Sec, StreamSizeStatistic streamSize)
        {
            StreamType = streamType;
            AvgFrameRateMs = avgFrameRateMs;
            AvgGovRateMs = avgGovRateMs;
            AvgFrameBitrate = avgFrameBitrate;
            AvgGovBitrate = avgGovBitrate;
            AvgFrameBitrate5Sec = avgFrameBitrate5Sec;
            _streamSize = streamSize;
        }

        public ChannelStreamTypes StreamType { get; private set; }

        public double? AvgFrameRateMs { get; private set; }

        public double? AvgGovRateMs { get; private set; }

        public double? AvgFrameBitrate { get; private set; }

        public double? AvgGovBitrate { get; private set; }

        public double? AvgFrameBitrate5Sec { get; private set; }

        /// <summary>
        /// Gives the stream's size; false while it is not known.
        /// </summary>
        public bool TryGetStreamSize(out StreamSizeStatistic streamSize)
        {
            streamSize = _streamSize;
            return _streamSize.IsKnown;
        }
    }
}
