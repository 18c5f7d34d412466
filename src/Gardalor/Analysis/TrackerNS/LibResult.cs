/*
 * Returns image size plus four raw pointers from a sequential struct.
 */
namespace Gardalor.Analysis.TrackerNS
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// IntPtr is 4 bytes in a 32-bit process and 8 in a 64-bit one, so the struct size depends on
    /// process bitness.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct LibResult
    {
        public int imageWidth;
        public int imageHeight;
        public IntPtr FG;
        public IntPtr BG;
        public IntPtr curr;
        public IntPtr normalBackround;
    }
}
