using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// An event about one frame of a channel's video: the frame's id and time.
    /// </summary>
    [Serializable]
    public abstract class VideoEvent : RawEvent
    {
        protected VideoEvent(FrameId frameId, DateTime timeStamp)
        {
            FrameId = frameId;
            TimeStamp = timeStamp;
        }

        public FrameId FrameId { get; private set; }

        public DateTime TimeStamp { get; private set; }
    }
}
