/*
 * Converts raw image memory between sizes and pixel formats through one cached
 * FFmpegUnsafeImageConvertor, which is rebuilt only when the requested shape changes.
 */
using System;
using Gardalor;

/// <summary>
/// Класс для конвертации изображения (цветовая схема/ размер/ формат пикселов) с помощью библиотеки Ffmpeg
/// </summary>
public class FFmpegConvertor : IDisposable
{
	public FFmpegConvertor(bool highQualityConverting = false)
	{
		_highQualityConverting = highQualityConverting;
	}

	public void Convert(IntPtr sourceBytes, Int32Size sourceSize, McPixelFormats sourcePixelFormat, IntPtr destinationBytes, Int32Size destinationSize, McPixelFormats destinationPixelFormat)
	{
		if (_disposed)
			throw new ObjectDisposedException("FFmpegConvertor->Convert");
		
		// A cached convertor built for other sizes or formats is disposed first, so at most one
		// native convertor is held at a time.
		if (_convertor != null)
			if (!_convertor.Matches(sourceSize, sourcePixelFormat, destinationSize, destinationPixelFormat))
			{
				_convertor.Dispose();
				_convertor = null;
			}


		if (_convertor == null)
			_convertor = new FFmpegUnsafeImageConvertor(sourceSize, sourcePixelFormat, destinationSize, destinationPixelFormat, _highQualityConverting);

		_convertor.Convert(sourceBytes, destinationBytes);
	}

	public void Dispose()
	{
		// The cached field is not cleared, so a second Dispose reaches the convertor's own
		// disposed check and returns.
		_disposed = true;
		_convertor?.Dispose();
	}

	private readonly bool _highQualityConverting;
	private FFmpegUnsafeImageConvertor _convertor;
	private bool _disposed;
}
