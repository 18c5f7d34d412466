using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Identifies a frame: the sequence (stream session) it belongs to and its number in that
    /// sequence. Stored as 24 bytes: the Guid, then the number, little-endian.
    /// </summary>
    [Serializable]
    public struct FrameId : IEquatable<FrameId>
    {
        public const int Length = 24;

        public static readonly FrameId Empty = new FrameId();

        public Guid SeqId;

        public long NumInSeq;

        public byte[] ToByteArray()
        {
            var bytes = new byte[Length];
            Buffer.BlockCopy(SeqId.ToByteArray(), 0, bytes, 0, 16);
            Buffer.BlockCopy(BitConverter.GetBytes(NumInSeq), 0, bytes, 16, 8);
            return bytes;
        }

        /// <summary>
        /// Reads the 24 bytes that ToByteArray writes, starting at offset.
        /// </summary>
        public void FromByteArray(byte[] bytes, int offset)
        {
            var guidBytes = new byte[16];
            Buffer.BlockCopy(bytes, offset, guidBytes, 0, 16);
            SeqId = new Guid(guidBytes);
            NumInSeq = BitConverter.ToInt64(bytes, offset + 16);
        }

        public bool Equals(FrameId other)
        {
            return SeqId == other.SeqId && NumInSeq == other.NumInSeq;
        }

        public override bool Equals(object obj)
        {
            return obj is FrameId && Equals((FrameId)obj);
        }

        public override int GetHashCode()
        {
            return SeqId.GetHashCode() ^ NumInSeq.GetHashCode();
        }

        public static bool operator ==(FrameId left, FrameId right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(FrameId left, FrameId right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            return SeqId + ":" + NumInSeq;
        }
    }
}
