/*
 * Maps McPixelFormats to bit depth, and to and from GDI+ pixel formats; each method throws
 * ArgumentOutOfRangeException for a format it has no mapping for.
 */
using System;
using Gardalor;

public static class PixelFormatExtensions
{
	public static int GetBitsPerPixel(this McPixelFormats format)
	{
		switch (format)
		{
			// Counts bits per pixel, not per channel: Bgr24 and Yuv24 give 24, and Yuv12 gives 12.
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

	public static System.Drawing.Imaging.PixelFormat ToGdiPixelFormat(this McPixelFormats format)
	{
		// Only Gray8, Bgr24 and Bgr32 have GDI+ equivalents here; the YUV formats throw.
		switch (format)
		{
			case McPixelFormats.Gray8:
				return System.Drawing.Imaging.PixelFormat.Format8bppIndexed;

			case McPixelFormats.Bgr24:
				return System.Drawing.Imaging.PixelFormat.Format24bppRgb;

			case McPixelFormats.Bgr32:
				return System.Drawing.Imaging.PixelFormat.Format32bppArgb;

			default:
				throw new ArgumentOutOfRangeException("format");
		}
	}

	public static McPixelFormats ToMcPixelFormat(this System.Drawing.Imaging.PixelFormat format)
	{
		// The inverse of ToGdiPixelFormat for those three formats, so a round trip returns the
		// starting value.
		switch (format)
		{
			case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
				return McPixelFormats.Bgr24;

			case System.Drawing.Imaging.PixelFormat.Format8bppIndexed:
				return McPixelFormats.Gray8;

			case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
				return McPixelFormats.Bgr32;

			default:
				throw new ArgumentOutOfRangeException("format", format, null);
		}
	}
}
