/*
 * Converts McPixelFormats to bit depths and to GDI+ PixelFormat values, and converts back. Any
 * format without a mapping throws ArgumentOutOfRangeException.
 */
using System;
using System.Drawing.Imaging;
using Gardalor;

public static class PixelFormatExtensions
{
    public static int ToBitsPerPixel(this McPixelFormats format)
    {
        switch (format)
        {
            // Yuv12 and Yuv24 have bit depths here but no GDI+ mapping, so ToGdiPixelFormat throws
            // for them.
            case McPixelFormats.Gray8:
                return 8;
            case McPixelFormats.Bgr24:
                return 24;
            case McPixelFormats.Bgr32:
                return 32;
            case McPixelFormats.Yuv12:
                return 12;
            case McPixelFormats.Yuv24:
                return 24;
            default:
                throw new ArgumentOutOfRangeException("format");
        }
    }

    public static PixelFormat ToGdiPixelFormat(this McPixelFormats format)
    {
        switch (format)
        {
            case McPixelFormats.Gray8:
                return PixelFormat.Format8bppIndexed;
            case McPixelFormats.Bgr24:
                return PixelFormat.Format24bppRgb;
            case McPixelFormats.Bgr32:
                // Bgr32 maps to an ARGB format, so GDI+ reads the fourth byte as alpha.
                return PixelFormat.Format32bppArgb;
            default:
                throw new ArgumentOutOfRangeException("format");
        }
    }

    public static McPixelFormats ToMcPixelFormat(this PixelFormat format)
    {
        // Only Gray8, Bgr24 and Bgr32 round-trip through ToGdiPixelFormat and back. Other GDI+
        // formats, such as 32bpp RGB, throw.
        switch (format)
        {
            case PixelFormat.Format24bppRgb:
                return McPixelFormats.Bgr24;
            case PixelFormat.Format8bppIndexed:
                return McPixelFormats.Gray8;
            case PixelFormat.Format32bppArgb:
                return McPixelFormats.Bgr32;
            default:
                throw new ArgumentOutOfRangeException("format", format, null);
        }
    }
}
