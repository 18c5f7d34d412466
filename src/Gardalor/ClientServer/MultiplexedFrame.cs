/*
 * Tags one raw frame with its source channel id and stream type. The wrapper is excluded from
 * standard .NET serialization.
 */
using System;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.ClientServer
{
    [Serializable][GardalorSerializable]
    public class MultiplexedFrame : IDisposable
    {
        [NonSerialized]
        public RawFrameWrapper FrameWrapper;
        public ChannelStreamTypes StreamType;
        public Guid ChannelId;
        public Byte[] MagicBuffer;
        
        public MultiplexedFrame(RawFrameWrapper frameWrapper, ChannelStreamTypes streamType, Guid channelId)
        {
            FrameWrapper = frameWrapper;
            StreamType = streamType;
            ChannelId = channelId;
        }

        /// <summary>
        /// Only drops the references and does not dispose the wrapper itself.
        /// </summary>
        public void Dispose()
        {
            FrameWrapper = null;
            MagicBuffer = null;
        }
    }
}
