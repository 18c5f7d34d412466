using System.IO;

namespace Gardalor.RealTimeFrameProviding.Statistics
{
    /// <summary>
    /// Reads a bit stream most significant bit first, as H.264 and HEVC parameter sets are coded:
    /// fixed-length fields (u(n)) and Exp-Golomb codes (ue(v), se(v)). BitPosition counts from
    /// Offset; Count bytes from Offset may be read.
    /// </summary>
    class BitStreamReader
    {
        private readonly BitReaderStrategy _strategy;

        public BitStreamReader(BitReaderStrategy strategy)
        {
            _strategy = strategy;
        }

        public BitStreamReader(byte[] bytes, int offset, int count, BitReaderStrategy strategy)
            : this(strategy)
        {
            Bytes = bytes;
            Offset = offset;
            Count = count;
        }

        public byte[] Bytes { get; set; }

        public int Offset { get; set; }

        public int Count { get; set; }

        public int BitPosition { get; set; }

        public bool ByteAligned()
        {
            return (BitPosition & 7) == 0;
        }

        public void MoveToNextByte()
        {
            BitPosition = ((BitPosition >> 3) + 1) << 3;
        }

        public int ReadU1()
        {
            int bytePos = _strategy.SkipEmulationPreventionByte(this, BitPosition >> 3);
            if (bytePos >= Count)
                throw new EndOfStreamException("The bit stream ended.");
            int bit = (Bytes[Offset + bytePos] >> (7 - (BitPosition & 7))) & 1;
            BitPosition++;
            return bit;
        }

        /// <summary>
        /// Reads n bits as an unsigned number; of more than 32 bits only the last 32 are kept.
        /// </summary>
        public int ReadUn(int n)
        {
            int value = 0;
            for (int i = 0; i < n; i++)
                value = unchecked((value << 1) | ReadU1());
            return value;
        }

        public int ReadU8()
        {
            return ReadUn(8);
        }

        public int ReadUe()
        {
            int leadingZeros = 0;
            while (ReadU1() == 0)
                leadingZeros++;
            return (int)((1L << leadingZeros) - 1 + (uint)ReadUn(leadingZeros));
        }

        public int ReadSe()
        {
            int k = ReadUe();
            return (k & 1) != 0 ? (k + 1) / 2 : -(k / 2);
        }
    }
}
