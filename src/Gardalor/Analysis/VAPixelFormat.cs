using System;

namespace Gardalor.Analysis
{
    /// <summary>
    /// Pixel format a video analyst wants its frames in (flags). The pass-through flag wins over the
    /// others and hands the frame over as decoded; otherwise the colour flag gives 24-bit colour and
    /// the grey flag 8-bit grey. The aliases are the names different parts of the code use.
    /// </summary>
    [Flags]
    public enum VAPixelFormat
    {
        Default = 1,
        Raw = Default,
        Format_RGB24 = Default,

        BGR = 2,
        Rgb24 = BGR,
        Format_Grey8 = BGR,

        Gray08 = 4,
        Gray8 = Gray08,
        Format_Y800 = Gray08
    }
}
