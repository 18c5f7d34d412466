using System;
using Gardalor.IpDevices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// A source of raw frames by stream: a decoder or a recorder attaches its queue under its own
    /// subscription id and gets a reference to every frame of the stream until it detaches.
    /// </summary>
    public interface IRawFramesProvider
    {
        void AttachFrameQueue(ChannelStreamTypes channelStreamType, Guid subscrId, IQueueWriter<FrameRef> queue);

        void DetachFrameQueue(ChannelStreamTypes channelStreamType, Guid subscrId);
    }
}
