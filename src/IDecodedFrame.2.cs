using Gardalor;
using Gardalor.RealTimeFrameProviding;
using System.Drawing;

/// <summary>
/// Кадр, декодируемый в картинку
/// </summary>
public interface IDecodedFrame : IFrameInfo
{
	byte[] RawBytes { get; }

	/// <summary>
	/// Converts the raw bytes into a GDI+ bitmap.
	/// </summary>
	Bitmap ToBitmap();
	ImageData ToImageData();
	/// <summary>
	/// Clone returns a new frame object.
	/// </summary>
	IDecodedFrame Clone();
}
