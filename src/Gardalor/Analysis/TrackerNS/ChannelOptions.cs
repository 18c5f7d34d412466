/*
 * Carries per-channel options as a block of five ints laid out in declared order.
 */
namespace Gardalor.Analysis.TrackerNS
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Sequential layout with five 4-byte ints gives a 20-byte struct, and field order fixes the
    /// offsets.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct ChannelOptions
    {
        public int channelNumber;
        public int width;
        public int height;
        public int internalImage;
        public int debugIface;
    }
}
