using System;

namespace Gardalor.Frames
{
    /// <summary>
    /// An undecoded frame as it came from a device or the archive: its bytes, its time and the
    /// extra data some formats carry beside the bytes. The subclasses name the kind and encoding.
    /// </summary>
    public abstract class RawFrame
    {
        public IReferencedBytes UndecodedRefData { get; set; }

        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Data stored after the frame's bytes in the archive; null when there is none.
        /// </summary>
        public byte[] AdditionalData { get; set; }

        public abstract FrameTypes FrameType { get; }

        public abstract FrameEncodingFormats EncodingFormat { get; }
    }
}
