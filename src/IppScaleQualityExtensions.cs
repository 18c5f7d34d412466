using System;
using Gardalor;
using Gardalor.PlatformInvoke.FFmpeg;

/// <summary>
/// Класс, содержащий методы расширения для конвертации enum-типов между <see cref="Gardalor"/> и <see cref="IppScaleQuality"/>
/// </summary>
public static class IppScaleQualityExtensions
{
	/// <summary>
	/// Преобразует <paramref name="ippScaleQuality"/> в значение типа <see cref="SwsFlags"/>
	/// </summary>
	public static SwsFlags ToSwsFlags(this IppScaleQuality ippScaleQuality)
	{
		// High maps to bicubic, which FFmpegConvertor never picks on its own; it only uses
		// Bilinear or FastBilinear.
		switch (ippScaleQuality)
		{
			case IppScaleQuality.High:
				return SwsFlags.Bicubic;

			case IppScaleQuality.Middle:
				return SwsFlags.Bilinear;

			case IppScaleQuality.Low:
				return SwsFlags.FastBilinear;

			default:
				throw new ArgumentOutOfRangeException("ippScaleQuality", ippScaleQuality, null);
		}
	}
}
