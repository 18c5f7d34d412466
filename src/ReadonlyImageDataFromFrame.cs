using System;
using System.Drawing;
using Gardalor;

/// <summary>
/// Реализация <see cref="ReadonlyImageData"/>, создающаяся на основе <see cref="IDecodedVideoFrame"/>
/// </summary>
public class ReadonlyImageDataFromFrame : ReadonlyImageData
{
	private readonly IDecodedVideoFrame _frame;

	/// <summary>
	/// Инициализирует экземпляр класса <see cref="ReadonlyImageDataFromFrame"/>
	/// </summary>
	public ReadonlyImageDataFromFrame(DateTime timestamp, Size size, int stride, int channels, IDecodedVideoFrame imageData)
		: base(timestamp, size, stride, channels)
	{
		// Stores a clone, so the caller's frame can be disposed independently.
		_frame = imageData.Clone2();
	}

	public override IUnsafeBytes TryGetUnsafeBytes()
	{
		return _frame.GetUnsafeBytes();
	}

	public override IReferencedData CreateReferencedCopy()
	{
		// The frame passed here is cloned by the constructor.
		return new ReadonlyImageDataFromFrame(Timestamp, Size, Stride, Channels, _frame);
	}

	public override void Dispose()
	{
		_frame.Dispose();
		base.Dispose();
	}
}
