using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Motion began on the channel (MotionEventTracker).
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("58193A58-F769-406B-A141-6DEDD1CDD36E")]
    public class MotionStartEvent : RawEvent
    {
        public MotionStartEvent(Guid channelId)
        {
            ChannelId = channelId;
        }

        public Guid ChannelId { get; private set; }
    }
}
