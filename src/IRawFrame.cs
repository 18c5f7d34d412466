/*
 * Disposable raw-frame contract giving width, height, a frame id and required types, with access
 * to pixel, compressed and image data.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface IRawFrame : IDisposable, IReferencedData, IDecodedFrame
{
	int Width { get; }
	int Height { get; }
	byte[] GetPixelData();
	byte[] GetCompressedData();
	FrameId Id { get; }
	ImageData GetImageData();
	VideoRequiredTypes RequiredTypes { get; }
}
