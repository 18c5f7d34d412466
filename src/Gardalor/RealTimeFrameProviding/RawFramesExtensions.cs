using System.Collections.Generic;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// What kind of frame a wrapper holds, and whether a chain of frames can be decoded.
    /// </summary>
    public static class RawFramesExtensions
    {
        public static bool IsVideoFrame(this RawFrameWrapper frame)
        {
            return frame.FrameType == FrameTypes.Picture;
        }

        public static bool IsSoundFrame(this RawFrameWrapper frame)
        {
            return frame.FrameType == FrameTypes.Sound;
        }

        /// <summary>
        /// True for a frame that needs the frames before it (a P or B frame).
        /// </summary>
        public static bool IsDependentFrame(this RawFrameWrapper frame)
        {
            return frame.Frame.IsDependentFrame();
        }

        public static bool IsPFrame(this RawFrameWrapper frame)
        {
            switch (frame.EncodingFormat)
            {
                case FrameEncodingFormats.H264_P:
                case FrameEncodingFormats.HevcP:
                case FrameEncodingFormats.MPEG4_P:
                case FrameEncodingFormats.MxPegP:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsBFrame(this RawFrameWrapper frame)
        {
            return frame.EncodingFormat == FrameEncodingFormats.H264_B || frame.EncodingFormat == FrameEncodingFormats.HevcB;
        }

        /// <summary>
        /// True for the key frame of a codec whose other frames depend on it.
        /// </summary>
        public static bool IsIFrame(this RawFrameWrapper frame)
        {
            switch (frame.EncodingFormat)
            {
                case FrameEncodingFormats.H264_I:
                case FrameEncodingFormats.HevcI:
                case FrameEncodingFormats.MPEG4_I:
                case FrameEncodingFormats.MxPegI:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsMjpeg(this RawFrameWrapper frame)
        {
            return frame.EncodingFormat == FrameEncodingFormats.MJPEG;
        }

        public static bool IsH264(this RawFrameWrapper frame)
        {
            return frame.EncodingFormat == FrameEncodingFormats.H264_I
                || frame.EncodingFormat == FrameEncodingFormats.H264_P
                || frame.EncodingFormat == FrameEncodingFormats.H264_B;
        }

        public static bool IsHevc(this RawFrameWrapper frame)
        {
            return frame.EncodingFormat == FrameEncodingFormats.HevcI
                || frame.EncodingFormat == FrameEncodingFormats.HevcP
                || frame.EncodingFormat == FrameEncodingFormats.HevcB;
        }

        /// <summary>
        /// True for the frames of a video codec whose frames depend on the ones before them (MPEG-4,
        /// H.264, H.265, MxPEG), key frames included; false for MJPEG and sound.
        /// </summary>
        public static bool IsVideoCodecWithDependencies(this RawFrameWrapper frame)
        {
            switch (frame.EncodingFormat)
            {
                case FrameEncodingFormats.MPEG4_I:
                case FrameEncodingFormats.MPEG4_P:
                case FrameEncodingFormats.MxPegI:
                case FrameEncodingFormats.MxPegP:
                    return true;
                default:
                    return frame.IsH264() || frame.IsHevc();
            }
        }

        /// <summary>
        /// True when every frame after the first depends on the one before it. A frame repeated in
        /// place (the padding of streams with B-frames) keeps the chain.
        /// </summary>
        public static bool IsCorrectDepends(this IList<RawFrameWrapper> frames)
        {
            for (int i = 1; i < frames.Count; i++)
            {
                if (frames[i].Id == frames[i - 1].Id)
                    continue;
                if (!frames[i].PrevFrameId.HasValue || frames[i].PrevFrameId.Value != frames[i - 1].Id)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// True when the reference holds everything its frame needs: the chain starts at a frame
        /// that depends on no other and is unbroken.
        /// </summary>
        public static bool IsCompleteFrameRef(this FrameRef frameRef)
        {
            var frames = frameRef.FrameWithDepends;
            return !frames[0].IsDependentFrame() && frames.IsCorrectDepends();
        }
    }
}
