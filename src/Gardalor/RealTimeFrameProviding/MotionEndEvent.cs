using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Motion ended on the channel (MotionEventTracker); EventTime is moved back to near the last motion seen.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("87A20242-DC88-48B0-BC65-8B8235F1B286")]
    public class MotionEndEvent : RawEvent
    {
        public MotionEndEvent(Guid channelId)
        {
            ChannelId = channelId;
        }

        public Guid ChannelId { get; private set; }
    }
}
