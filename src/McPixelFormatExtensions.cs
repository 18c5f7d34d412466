using System;
using Gardalor;
using Gardalor.PlatformInvoke.FFmpeg;

/// <summary>
/// Класс, содержащий методы расширения для конвертации enum-типов между <see cref="Gardalor"/> и <see cref="FFmpeg"/>
/// </summary>
public static class McPixelFormatExtensions
{
	/// <summary>
	/// Преобразует <paramref name="mcPixelFormats"/> в значение типа <see cref="FFmpegPixelFormat"/>
	/// </summary>
	public static FFmpegPixelFormat ToFfmpegPixelFormat(this McPixelFormats mcPixelFormats)
	{
		// Yuv24 and Yuv12 map to planar 4:4:4 and 4:2:0, and Bgr32 maps to BGRA with an alpha
		// byte.
		switch (mcPixelFormats)
		{
			case McPixelFormats.Yuv24:
				return FFmpegPixelFormat.AvPixFmtYuv444P;

			case McPixelFormats.Yuv12:
				return FFmpegPixelFormat.AvPixFmtYuv420P;

			case McPixelFormats.Bgr24:
				return FFmpegPixelFormat.AvPixFmtBgr24;

			case McPixelFormats.Bgr32:
				return FFmpegPixelFormat.AvPixFmtBgra;

			case McPixelFormats.Gray8:
				return FFmpegPixelFormat.AvPixFmtGray8;

			default:
				throw new ArgumentOutOfRangeException("mcPixelFormats", mcPixelFormats, null);
		}
	}

	/// <summary>
	/// Преобразует <paramref name="pixelFormat"/> в значение типа <see cref="McPixelFormats"/>
	/// </summary>
	public static McPixelFormats ToMcPixelFormat(this FFmpegPixelFormat pixelFormat)
	{
		// This is the inverse of ToFfmpegPixelFormat. Edit both together so that round trips stay
		// exact. Unmapped formats throw.
		switch (pixelFormat)
		{
			case FFmpegPixelFormat.AvPixFmtYuv444P:
				return McPixelFormats.Yuv24;

			case FFmpegPixelFormat.AvPixFmtYuv420P:
				return McPixelFormats.Yuv12;

			case FFmpegPixelFormat.AvPixFmtBgr24:
				return McPixelFormats.Bgr24;

			case FFmpegPixelFormat.AvPixFmtBgra:
				return McPixelFormats.Bgr32;

			case FFmpegPixelFormat.AvPixFmtGray8:
				return McPixelFormats.Gray8;

			default:
				throw new ArgumentOutOfRangeException("pixelFormat", pixelFormat, null);
		}
	}
}
