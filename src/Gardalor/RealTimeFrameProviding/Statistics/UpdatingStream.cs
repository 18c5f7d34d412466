/*
 * Wraps one channel stream while its statistics are being refreshed. The instance owns a
 * DependentFrameQueue and a subscription id fixed at construction. StartReceivingFrames attaches
 * the queue to the camera channel under that id and StopReceivingFrames detaches it, so both calls
 * must come from the same instance. If the channel is not found, attaching and updating the size
 * do nothing.
 */
using System;
using Gardalor.Frames;
// ReSharper disable once RedundantUsingDirective
using Gardalor.IpDevices;

// ReSharper disable once CheckNamespace
namespace Gardalor.RealTimeFrameProviding.Statistics
{
    public class UpdatingStream
    {
        #region members

        private readonly ChannelStream _channelStream;

        private readonly DependentFrameQueue _frameQueue = new DependentFrameQueue(1,
            5000,
            false);

        /// <summary>
        /// The id is generated once per instance and is what pairs AttachFrameQueue with the later
        /// DetachFrameQueue.
        /// </summary>
        private readonly Guid _subscriptionId = Guid.NewGuid();

        private int _failedFramesAnalyzed;

        private readonly DateTime _startUpdating = DateTime.UtcNow;

        #endregion
		public UpdatingStream(ChannelStream channelStream)
        {
            _channelStream = channelStream;
        }

        public ChannelStream Key => _channelStream;

        public DependentFrameQueue FrameQueue => _frameQueue;

        public DateTime StartUpdating => _startUpdating;
	
        /// <summary>
        /// A plain counter that this class never changes itself; callers read and set it.
        /// </summary>
        public int FailedFramesAnalyzed
        {
            get => _failedFramesAnalyzed;
            set => _failedFramesAnalyzed = value;
        }
        #region methods

        public void StartReceivingFrames()
        {
            var channel = VideoServerFacade.GetServerRealTimeCameraChannel(Key.ChannelId);
            if(channel == null) return;
            channel.AttachFrameQueue(Key.StreamType, _subscriptionId, FrameQueue);
        }

        public void StopReceivingFrames()
        {
            var channel = VideoServerFacade.GetServerRealTimeCameraChannel(Key.ChannelId);
            if (channel != null)
            {
                channel.DetachFrameQueue(Key.StreamType, _subscriptionId);
            }

            // The queue is cleared even when the channel is gone, so buffered frames are released
            // on every stop.
            FrameQueue.Clear();
        }

        public void UpdateStreamSize(StreamSizeStatistic streamSize)
        {
            var channel = VideoServerFacade.GetServerRealTimeCameraChannel(Key.ChannelId);
            // The size is stored in the channel's ChannelStatisticsCollector under this stream
            // type, where the next GetStatistics snapshot reports it.
            channel?.ChannelStatisticsCollector.UpdateStreamSize(Key.StreamType, streamSize);
        }

        #endregion
    }
}
