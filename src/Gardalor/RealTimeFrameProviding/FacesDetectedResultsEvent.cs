using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The faces found in one frame of a channel (ChannelFrameRecorder).
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("58D4F59C-987A-455F-93A8-8644A4AD32F6")]
    public class FacesDetectedResultsEvent : RawEvent
    {
        public FacesDetectedResultsEvent(FrameId frameId, Guid channelId, List<Rect> faces)
        {
            FrameId = frameId;
            ChannelId = channelId;
            Faces = faces;
        }

        public FrameId FrameId { get; private set; }

        public Guid ChannelId { get; private set; }

        public List<Rect> Faces { get; private set; }
    }
}
