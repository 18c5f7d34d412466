namespace Gardalor.Analysis.TrackerNS
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Sequential layout with Pack 8 must match the native tracker structure; reordering or
    /// retyping fields breaks marshalling.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct Blob
    {
        public Int64 ID;
        public UInt16 x;
        public UInt16 y;
        public UInt16 w;
        public UInt16 h;
        public UInt32 flags;
        public bool terminate;
        public Int64 time;//время в миллисекундах
        public Int64 fastLocalTime;//как time но в момент кадру. никогда не возвращается назад, но не обязательно идёт с одинковым шагом. 
    }
}
