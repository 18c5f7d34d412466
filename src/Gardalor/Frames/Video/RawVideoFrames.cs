namespace Gardalor.Frames.Video
{
    public class RawMJPEGFrame : RawVideoFrame
    {
        public override FrameEncodingFormats EncodingFormat
        {
            get { return FrameEncodingFormats.MJPEG; }
        }
    }

    /// <summary>
    /// A JPEG picture that carries extra data (AdditionalData) beside its bytes; it is encoded as
    /// MJPEG and told apart by its class.
    /// </summary>
    public class RawNMJPEGFrame : RawMJPEGFrame
    {
        public bool IsNMjpegFrame
        {
            get { return true; }
        }
    }

    public class RawMPEG4IFrame : RawVideoFrame
    {
        /// <summary>
        /// The decoder's init data (the stream headers) that a key frame carries.
        /// </summary>
        public byte[] SpecInitData { get; set; }

        public override FrameEncodingFormats EncodingFormat
        {
            get { return FrameEncodingFormats.MPEG4_I; }
        }
    }

    public class RawMPEG4PFrame : RawVideoFrame
    {
        public override FrameEncodingFormats EncodingFormat
        {
            get { return FrameEncodingFormats.MPEG4_P; }
        }
    }

    public class RawH264IFrame : RawVideoFrame
    {
        /// <summary>
        /// The SPS and PPS of the stream that a key frame carries.
        /// </summary>
        public byte[] SpecInitData { get; set; }

        public override FrameEncodingFormats EncodingFormat
        {
            get { return FrameEncodingFormats.H264_I; }
        }
    }

    public class RawH264PFrame : RawVideoFrame
    {
        public override FrameEncodingFormats EncodingFormat
        {
            get { return FrameEncodingFormats.H264_P; }
        }
    }

    public class RawH264BFrame : RawVideoFrame
    {
        public override FrameEncodingFormats EncodingFormat
        {
            get { return FrameEncodingFormats.H264_B; }
        }
    }

    public class RawHevcIFrame : RawVideoFrame
    {
        /// <summary>
        /// The VPS, SPS and PPS of the stream that a key frame carries.
        /// </summary>
        public byte[] SpecInitData { get; set; }

        public override FrameEncodingFormats EncodingFormat
        {
            get { return FrameEncodingFormats.HevcI; }
        }
    }

    public class RawHevcPFrame : RawVideoFrame
    {
        public override FrameEncodingFormats EncodingFormat
        {
            get { return FrameEncodingFormats.HevcP; }
        }
    }

    public class RawHevcBFrame : RawVideoFrame
    {
        public override FrameEncodingFormats EncodingFormat
        {
            get { return FrameEncodingFormats.HevcB; }
        }
    }

    public class RawMxPegPFrame : RawVideoFrame
    {
        public override FrameEncodingFormats EncodingFormat
        {
            get { return FrameEncodingFormats.MxPegP; }
        }
    }
}
