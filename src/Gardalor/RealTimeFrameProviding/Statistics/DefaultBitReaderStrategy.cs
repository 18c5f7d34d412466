/*
 * Reader strategy that returns bytePos unchanged, so no emulation-prevention bytes are skipped.
 */
namespace Gardalor.RealTimeFrameProviding.Statistics
{
    class DefaultBitReaderStrategy : BitReaderStrategy
    {
        public override int SkipEmulationPreventionByte(BitStreamReader bitStreamReader, int bytePos)
        {
            return bytePos;
        }
    }
}
