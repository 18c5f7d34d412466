/*
 * Converts the application's pixel formats to bit counts and to GDI+ pixel formats, and maps GDI+
 * formats back.
 */
using System;
using System.Drawing.Imaging;

using Gardalor;

public static class PixelFormatExtensions
{
    public static int GetPixelFormatSize(this McPixelFormats format)
    {
        switch (format)
        {
            case McPixelFormats.Gray8:
            return 8;

            case McPixelFormats.Bgr24:
            return 24;

            case McPixelFormats.Bgr32:
            return 32;

            // Yuv12 and Yuv24 have a bit size here but no GDI+ mapping, so ToGdiPixelFormat throws
            // for them.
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
				// Bgr32 maps to the 32-bit format with alpha, and ToMcPixelFormat maps that format
				// back to Bgr32. The three shared formats therefore round-trip.
				return PixelFormat.Format32bppArgb;
			default:
				throw new ArgumentOutOfRangeException("format");
		}
	}

	public static McPixelFormats ToMcPixelFormat(this PixelFormat format)
	{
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
