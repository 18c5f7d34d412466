/*
 * [Flags] scaling options: algorithm bits from 1 to 0x400 and option bits from 0x1000 upward.
 */
using System;

namespace Gardalor.PlatformInvoke.FFmpeg
{
    //Source https://ffmpeg.org/doxygen/trunk/group__libsws.html#gaa9416b1284d3c75e0d8df33dff2104f7

    //Filters for changing the images size proportionally
    //See https://ffmpeg.org/doxygen/trunk/group__libsws.html#gaa9416b1284d3c75e0d8df33dff2104f7
    //And here https://msdn.microsoft.com/ru-ru/library/windows/desktop/aa477884.aspx#ScalingFilters
    [Flags]
    public enum SwsFlags
    {
        FastBilinear = 1,
        Bilinear = 2,
        Bicubic = 4,
        X = 8,
        Point = 0x10,
        Area = 0x20,
        Bicublin = 0x40,
        Gauss = 0x80,
        Sinc = 0x100,
        Lanczos = 0x200,
        Spline = 0x400,
        /// <summary>
        /// SrcVChrDropMask spans bits 16 and 17, and SrcVChrDropShift is a shift count, so (flags
        /// &amp; SrcVChrDropMask) &gt;&gt; 16 yields a field from 0 to 3.
        /// </summary>
        SrcVChrDropMask = 0x30000,
        /// <summary>
        /// SrcVChrDropShift equals 16, the same value as Point, so the two names share one value.
        /// </summary>
        SrcVChrDropShift = 16,
        ParamDefault = 123456,
        PrintInfo = 0x1000,
        FullChrHInt = 0x2000,
        FullChrHInp = 0x4000,
        DirectBgr = 0x8000,
        AccurateRnd = 0x40000,
        Bitexact = 0x80000,
        ErrorDiffusion = 0x800000
    }
}
