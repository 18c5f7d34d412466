/*
 * Video event built from a frame id and a timestamp passed straight to VideoEvent. It is marked
 * with DistributeEventOnArchiveServer using the arguments true and false.
 */
using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Событие: завершение тревожного фрагмента видео
    /// </summary>
    [Serializable]
    [DistributeEventOnArchiveServer(true, false)]
    [GardalorSerializable]
    [Guid("DD5B3E13-3BC1-471A-B075-EE48DFA0810F")]
    public class NoMotionDetectionEvent : VideoEvent
    {
        public NoMotionDetectionEvent(FrameId frameId, DateTime timeStamp) : base(frameId, timeStamp)
        {}

        /// <summary>
        /// Fills in an empty frame id and DateTime.MinValue. Being private, it can only be reached
        /// from inside the class or through reflection.
        /// </summary>
        private NoMotionDetectionEvent() : base(FrameId.Empty, new DateTime())
        {}
    }
}
