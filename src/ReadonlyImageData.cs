/*
 * Abstract base for read-only images that holds a timestamp, size, stride and channel count. Its
 * getters throw ObjectDisposedException once Dispose has run. Subclasses supply the bytes and the
 * copying.
 */
using System;
using System.Drawing;
using Gardalor;

public abstract class ReadonlyImageData : IDisposable, IReferencedData, IReferencedImage
{
	private readonly DateTime _timestamp;
	private readonly Size _size;
	private readonly int _stride;
	private readonly int _channels;
	private volatile bool _disposed;
	protected ReadonlyImageData(DateTime timestamp, Size size, int stride, int channels)
	{
		_timestamp = timestamp;
		_size = size;
		_stride = stride;
		_channels = channels;
	}

	public abstract IUnsafeBytes TryGetUnsafeBytes();

	public DateTime Timestamp { get { ThrowIfDisposed(); return _timestamp; } }

	public Size Size { get { ThrowIfDisposed(); return _size; } }
	
	public int Stride { get { ThrowIfDisposed(); return _stride; } }

	public int BitPerPixel { get { ThrowIfDisposed(); return _channels; } }

	public abstract IReferencedData CreateReferencedCopy();

	/// <summary>
	/// Overrides release their own data and then call this method, after which every property
	/// throws.
	/// </summary>
	public virtual void Dispose()
	{
		_disposed = true;
	}

	private void ThrowIfDisposed()
	{
		if (_disposed)
			throw new ObjectDisposedException("ReadonlyImageData");
	}
}
