/*
 * Describes one tracked group as a fixed-layout struct, holding ids, flags, a bounding rectangle,
 * a velocity and blob counts.
 */
namespace Gardalor.Analysis.TrackerNS
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Worked layout with Pack 8: id at 0, motionObjectIndex at 4, uniqueBlobID at 8, flags at 16,
    /// the four ushorts at 20 to 26, and the six ints from 28 to 48, giving 52 bytes padded to 56.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct GroupDescription//вносить изменения синхронно с C#ной структурой тут и в Groupholder
    {        
        public int id;
        public int motionObjectIndex;
        public Int64 uniqueBlobID;
        public uint flags;
        public ushort realX;
        public ushort realY;
        public ushort realW;
        public ushort realH;
        public int Vx;
        public int Vy;
        public int blobCount;
        public int isNeedRebuild;
        public int fullRawBlobsCount;
        public int contourLenght;
    }
}
