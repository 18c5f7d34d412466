/*
 * Disposable decoded-frame contract that converts to a Bitmap or ImageData, clones itself and
 * exposes its raw bytes.
 */
using System;
using System.Drawing;
using Gardalor;

public interface IDecodedFrame2 : IDisposable, IReferencedData, IFrameSize, IDecodedFrame
{
	Bitmap ToBitmap();
	ImageData ToImageData();
	IDecodedFrame2 Clone();
	byte[] RawData { get; }
}
