/*
 * Read-only image whose pixels come from its own copy of referenced bytes, which Dispose releases.
 */
using System;
using System.Drawing;
using Gardalor;

/// <summary>
/// Реализация <see cref="ReadonlyImageData"/>, создающаяся на основе <see cref="IReferencedBytes"/>
/// </summary>
public class ReadonlyImageDataFromBytes : ReadonlyImageData
{
	private readonly IReferencedBytes _imageData;

	/// <summary>
	/// Инициализирует экземпляр класса <see cref="ReadonlyImageDataFromBytes"/>
	/// </summary>
	public ReadonlyImageDataFromBytes(DateTime timestamp, Size size, int stride, int channels, IReferencedBytes imageData)
		: base(timestamp, size, stride, channels)
	{
		// Because this is a copy, the caller keeps ownership of the bytes it passed and may
		// dispose them.
		_imageData = imageData.CreateReferencedBytesCopy();
	}

	public override IUnsafeBytes TryGetUnsafeBytes()
	{
		// Each call pins a further copy, which the caller must dispose.
		return new PinnedUnsafeBytes(_imageData);
	}

	public override IReferencedData CreateReferencedCopy()
	{
		// This reads through the base properties, so calling it after Dispose throws
		// ObjectDisposedException.
		return new ReadonlyImageDataFromBytes(Timestamp, Size, Stride, BitPerPixel, _imageData);
	}

	public override void Dispose()
	{
		_imageData.Dispose();
		base.Dispose();
	}
}
