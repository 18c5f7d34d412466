/*
 * Base for parsed NAL units that keeps its own copy of the unit's bytes; Length equals the copied
 * count.
 */
namespace Gardalor.RealTimeFrameProviding.Statistics
{
    public abstract class NalUnitBase
    {
        public int Length { get; }
        public readonly byte[] InitDataBytes;

        protected NalUnitBase(byte[] buffer, int offset, int count)
        {
            InitDataBytes = new byte[count];
            System.Buffer.BlockCopy(buffer, offset, InitDataBytes, 0, count);
            Length = count;
        }
    }
}
