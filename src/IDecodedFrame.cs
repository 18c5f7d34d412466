/*
 * Decoded video frame that adds a bitmap, image data, raw bytes and cloning to the video frame
 * contract.
 */
using System;
using System.Drawing;

public interface IDecodedFrame : IDisposable, Gardalor.IReferencedData, IVideoFrame, IEncodedFrame
{
	Bitmap GetBitmap();
	Gardalor.ImageData GetImageData();
	IDecodedFrame CloneFrame();
	byte[] RawBytes { get; }
}
