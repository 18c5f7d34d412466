/*
 * Defines the serializable request and response for fetching stream information for each channel,
 * plus the per-channel record the response carries. The request passes Guid.Empty to its base, so
 * it addresses no single object. Each CameraStreamsInfo pairs a channel id with that channel's
 * statistics. GetStreamSize reads one stream type's size from those statistics, and
 * StreamsSizeChanged uses it to compare two records across four fixed stream types.
 */
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding.Statistics;
using System;
using System.Collections.Generic;

namespace Gardalor.ClientServer
{
    [Serializable]
    [GardalorSerializable]
    public class CameraStreamsInfoRequest : SingleObjectRequest
    {
        public CameraStreamsInfoRequest(ServerUrls serverUrls, AuthInfo authInfo) : base(serverUrls, Guid.Empty, authInfo)
        {
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class CameraStreamsInfoRequestResponse
    {
        /// <summary>
        /// OptionalField lets serialized data that lacks this field still deserialize; the field is
        /// then left null.
        /// </summary>
        [System.Runtime.Serialization.OptionalField]
        private List<CameraStreamsInfo> _channelsStreamsInfo;
        public List<CameraStreamsInfo> ChannelsStreamsInfo
        {
            get { return _channelsStreamsInfo; }
        }

        /// <summary>
        /// Starts with an empty list, so a response built this way never exposes a null list.
        /// </summary>
        public CameraStreamsInfoRequestResponse() : this(new List<CameraStreamsInfo>())
        {
        }

        /// <summary>
        /// The list is stored as given, not copied, so later changes by the caller show through
        /// ChannelsStreamsInfo.
        /// </summary>
        public CameraStreamsInfoRequestResponse(List<CameraStreamsInfo> channelsStreamsInfo)
        {
            _channelsStreamsInfo = channelsStreamsInfo;
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class CameraStreamsInfo
    {
        /// <summary>
        /// If the serialized data lacks these fields, ChannelId deserializes as Guid.Empty and
        /// ChannelStatistics as null.
        /// </summary>
        [System.Runtime.Serialization.OptionalField]
        private readonly Guid _channelId;
        [System.Runtime.Serialization.OptionalField]
        private readonly ChannelStatistics _channelStatistics;

        public Guid ChannelId
        {
            get { return _channelId; }
        }
        public ChannelStatistics ChannelStatistics
        {
            get { return _channelStatistics; }
        }

        public CameraStreamsInfo(Guid channelId, ChannelStatistics channelStatistics)
        {
            _channelId = channelId;
            _channelStatistics = channelStatistics;
        }

        /// <summary>
        /// If the channel has statistics for the type, the result is whatever TryGetStreamSize
        /// writes to its out parameter, whatever it returns; otherwise it is a default-constructed
        /// StreamSizeStatistic.
        /// </summary>
        public StreamSizeStatistic GetStreamSize(ChannelStreamTypes streamType)
        {
            var streamSize = new StreamSizeStatistic();
            StreamStatistics streamStatistics;
            if (_channelStatistics.TryGetStreamStatistics(streamType, out streamStatistics))
            {
                streamStatistics.TryGetStreamSize(out streamSize);
                return streamSize;
            }
            else
                return streamSize;
        }

        /// <summary>
        /// Compares MainH264, SubH264, MainJpeg and SubJpeg sizes pairwise with Equals, in that
        /// order. A type missing on both sides compares default against default and counts as
        /// unchanged. For example, if only SubJpeg differs, the loop returns true at index 3.
        /// </summary>
        public static bool StreamsSizeChanged(CameraStreamsInfo first, CameraStreamsInfo second)
        {
            var firstStreamsSize = new List<StreamSizeStatistic>();
            var secondStreamsSize = new List<StreamSizeStatistic>();
            var firstMainH264 = first.GetStreamSize(ChannelStreamTypes.MainH264);
            var firstSubH264 = first.GetStreamSize(ChannelStreamTypes.SubH264);
            var firstMainJpeg = first.GetStreamSize(ChannelStreamTypes.MainJpeg);
            var firstSubJpeg = first.GetStreamSize(ChannelStreamTypes.SubJpeg);
            firstStreamsSize.Add(firstMainH264);
            firstStreamsSize.Add(firstSubH264);
            firstStreamsSize.Add(firstMainJpeg);
            firstStreamsSize.Add(firstSubJpeg);
            var secondMainH264 = second.GetStreamSize(ChannelStreamTypes.MainH264);
            var secondSubH264 = second.GetStreamSize(ChannelStreamTypes.SubH264);
            var secondMainJpeg = second.GetStreamSize(ChannelStreamTypes.MainJpeg);
            var secondSubJpeg = second.GetStreamSize(ChannelStreamTypes.SubJpeg);
            secondStreamsSize.Add(secondMainH264);
            secondStreamsSize.Add(secondSubH264);
            secondStreamsSize.Add(secondMainJpeg);
            secondStreamsSize.Add(secondSubJpeg);
            if (firstStreamsSize.Count != secondStreamsSize.Count) return true;
            for (var i = 0; i < firstStreamsSize.Count; i++)
            {
                if (!(firstStreamsSize[i].Equals(secondStreamsSize[i])))
                    return true;
            }
            return false;
        }
    }

}
