/*
 * Holds one native colour convertor made by McLibav for a fixed pair of source and destination
 * sizes and pixel formats. FFmpegConvertor calls Matches to decide whether to reuse it, and
 * Convert runs the native conversion. Dispose or the finalizer frees the native handle once.
 */
using System;
using Gardalor;
using Gardalor.PlatformInvoke.FFmpeg;

class FFmpegUnsafeImageConvertor : IDisposable
{
	private bool _disposed;
	private readonly Int32Size _sourceSize;
	private readonly Int32Size _destinationSize;
	private readonly McPixelFormats _sourcePixelFormat;
	private readonly McPixelFormats _destinationPixelFormat;

	~FFmpegUnsafeImageConvertor()
	{
		try
		{
			Dispose(false);
		}
		catch (Exception exc)
		{
			LogHost.LogException(exc, "~FFmpegUnsafeImageConvertor");
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	public FFmpegUnsafeImageConvertor(Int32Size sourceSize, McPixelFormats sourcePixelFormat, Int32Size destinationSize, McPixelFormats destinationPixelFormat, bool requestHighQualityConvert)
	{
		_destinationPixelFormat = destinationPixelFormat;
		_sourcePixelFormat = sourcePixelFormat;
		_destinationSize = destinationSize;
		_sourceSize = sourceSize;

		// The four fields must be assigned before this call, because GetSwsFlags reads them to
		// choose the flags.
		SwsFlags quality = GetSwsFlags(requestHighQualityConvert);
		McLibav.CreateColorConvertor(
			ref _colorConvertor,
			_sourcePixelFormat.ToFfmpegPixelFormat(),
			_sourceSize.Width,
			_sourceSize.Height,
			_destinationPixelFormat.ToFfmpegPixelFormat(),
			_destinationSize.Width,
			_destinationSize.Height,
			quality);
	}

	/// <summary>
	/// Returns true only when both sizes and both pixel formats equal the ones the native convertor
	/// was built with.
	/// </summary>
	public bool Matches(Int32Size sourceSize, McPixelFormats sourcePixelFormat, Int32Size destinationSize, McPixelFormats destinationPixelFormat)
	{
		if (_sourceSize.Equals(sourceSize))
			if (_destinationSize.Equals(destinationSize))
				if (_sourcePixelFormat.Equals(sourcePixelFormat))
					return _destinationPixelFormat.Equals(destinationPixelFormat);

		return false;
	}

	public void Convert(IntPtr sourceBytes, IntPtr destinationBytes)
	{
		// The caller must pass buffers laid out for the sizes and formats given at construction.
		McLibav.Convert(ref _colorConvertor, sourceBytes, 0u, destinationBytes, 0u);
	}

	private SwsFlags GetSwsFlags(bool requestHighQualityConvert)
	{
		SwsFlags swsFlags = requestHighQualityConvert ? SwsFlags.Bilinear : SwsFlags.FastBilinear;

		// Accurate rounding is considered only for a format change at equal size. For example,
		// 1366x768 to the same size adds AccurateRnd because 1366 % 8 is 6, while 1280x720 does
		// not. Any resize keeps the plain bilinear flag.
		if (!(_sourceSize == _destinationSize && _sourcePixelFormat != _destinationPixelFormat))
			return swsFlags;

		bool needAccurateRounding = _destinationSize.Width % 8 != 0 || _destinationSize.Height % 8 != 0;
		if (needAccurateRounding)
			swsFlags |= SwsFlags.AccurateRnd;

		return swsFlags;
	}

	#region Private functions

	private void ThrowIfDisposed()
	{
		if (_disposed)
			throw new ObjectDisposedException("FFmpegUnsafeImageConvertor");
	}

	private void Dispose(bool disposing)
	{
		// This guard makes the release happen once, whether it is reached from Dispose or from the
		// finalizer.
		if (_disposed)
			return;

		_disposed = true;

		ReleaseUnmanagedResources();

		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Освобождает неуправляемые ресурсы
	/// </summary>
	private void ReleaseUnmanagedResources()
	{
		// Освобождение неуправляемых ресурсов
		McLibav.FreeColorConvertor(ref _colorConvertor);
		_colorConvertor = IntPtr.Zero;
	}

	#endregion

	#region Data

	private IntPtr _colorConvertor = IntPtr.Zero;

	#endregion
}
