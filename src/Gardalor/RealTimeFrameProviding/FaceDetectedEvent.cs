using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// A face found on a channel (ChannelFrameRecorder): the face's picture, its id, the id of the
    /// face it was recognised as, and its rectangle in the frame.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("CC4D6351-249B-424C-A097-353DE0A092F0")]
    public class FaceDetectedEvent : RawEvent
    {
        public FaceDetectedEvent(Guid channelId, byte[] faceImage, Guid faceId, Guid recognizedFaceId, double left, double top, double right, double bottom)
        {
            ChannelId = channelId;
            FaceImage = faceImage;
            FaceId = faceId;
            RecognizedFaceId = recognizedFaceId;
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public Guid ChannelId;

        public byte[] FaceImage;

        public Guid FaceId;

        public Guid RecognizedFaceId;

        public double Left;

        public double Top;

        public double Right;

        public double Bottom;
    }
}
