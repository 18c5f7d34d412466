namespace Gardalor.RealTimeFrameProviding.Statistics
{
    /// <summary>
    /// Decides, before BitStreamReader reads from a byte, whether that byte is to be skipped (the
    /// emulation prevention of a NAL unit); gives the byte position to read from.
    /// </summary>
    abstract class BitReaderStrategy
    {
        public abstract int SkipEmulationPreventionByte(BitStreamReader bitStreamReader, int bytePos);
    }
}
