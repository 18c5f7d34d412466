using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Motion found in a frame of the channel (the counterpart of NoMotionDetectionEvent); readers
    /// take its EventTime as the channel's last motion time.
    /// </summary>
    [Serializable]
    [DistributeEventOnArchiveServer(true, false)]
    [GardalorSerializable]
    [Guid("22C71ED9-616B-4C62-93B0-5206C2A13B18")]
    public class MotionDetectionEvent : VideoEvent
    {
        public MotionDetectionEvent(FrameId frameId, DateTime timeStamp) : base(frameId, timeStamp)
        {}

        /// <summary>
        /// A parameterless constructor for serializers, using an empty frame id and the default
        /// DateTime.
        /// </summary>
        private MotionDetectionEvent() : base(FrameId.Empty, new DateTime())
        {}
    }
}
