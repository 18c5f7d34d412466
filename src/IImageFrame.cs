/*
 * Disposable image-frame contract that converts to unsafe bytes or a Bitmap and clones itself into
 * another IImageFrame.
 */
using System;
using System.Drawing;
using Gardalor;

public interface IImageFrame : IDisposable, IReferencedData, IFrameSize, IDecodedFrame, IReferencedFrame
{
	IUnsafeBytes ToUnsafeBytes();
	Bitmap ToBitmap();
	IImageFrame Clone();
}
