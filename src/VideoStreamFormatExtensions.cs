using System;
using Gardalor.Config;
using Gardalor.PlatformInvoke.FFmpeg;

/// <summary>
/// Класс, содержащий методы расширения для конвертации enum-типов между <see cref="Gardalor"/> и <see cref="FFmpeg"/>
/// </summary>
public static class VideoStreamFormatExtensions
{
	/// <summary>
	/// Преобразует <paramref name="videoStreamFormats"/> в значение типа <see cref="FFmpegCodecId"/>
	/// </summary>
	public static FFmpegCodecId ToAvCodecId(this VideoStreamFormats videoStreamFormats)
	{
		// Only these four stream formats are mapped. Any other value throws
		// ArgumentOutOfRangeException.
		switch (videoStreamFormats)
		{
			case VideoStreamFormats.H264:
				return FFmpegCodecId.H264;

			case VideoStreamFormats.Hevc:
				return FFmpegCodecId.Hevc;

			case VideoStreamFormats.Mpeg4:
				return FFmpegCodecId.Mpeg4;

			case VideoStreamFormats.MxPeg:
				return FFmpegCodecId.MxPeg;

			default:
				throw new ArgumentOutOfRangeException("videoStreamFormats", videoStreamFormats, null);
		}
	}
}
