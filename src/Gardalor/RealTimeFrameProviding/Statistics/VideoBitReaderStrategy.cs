/*
 * Skips H.264/HEVC emulation-prevention bytes as a BitStreamReader moves between bytes.
 */
using Gardalor.Util;

namespace Gardalor.RealTimeFrameProviding.Statistics
{
    class VideoBitReaderStrategy : BitReaderStrategy
    {
        private const int PreEmulationPreventionZeroBytesLength = 2;
        private const byte EmulationPreventionByte = 3;

        public override int SkipEmulationPreventionByte(BitStreamReader bitStreamReader, int bytePos)
        {
            // Only at a byte boundary, a 3 byte preceded by two zero bytes is skipped: in 00 00 03
            // 01 the reader moves past 03 and returns bytePos + 1.
            if (bitStreamReader.ByteAligned()
                && bitStreamReader.Bytes[bitStreamReader.Offset + bytePos] == EmulationPreventionByte
                && BinaryHelper.IsZeroBytes(bitStreamReader.Bytes, bitStreamReader.Offset + (bytePos - PreEmulationPreventionZeroBytesLength), PreEmulationPreventionZeroBytesLength))
            {
                bitStreamReader.MoveToNextByte();
                ++bytePos;    // Skip emulation_prevention_three_byte
            }

            return bytePos;
        }
    }
}
