/*
 * Holds the group count and related values in a sequential struct.
 */
namespace Gardalor.Analysis.TrackerNS
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The three ints sit at offsets 0, 4 and 8, then four padding bytes align firstTime at 16, for
    /// 24 bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct GroupsCount
    {
        public int groupsCount;
        public int intensityMode;
        public int needCheckCallbackParams;
        public Int64 firstTime;
    }
}
