/*
 * Disposable, referenced decoded frame that exposes its width and height, separate luma and chroma
 * byte planes, an id, conversion to an image, and its required types.
 */
using System;
using Gardalor;
using Gardalor.Analysis.Analytic;
using Gardalor.RealTimeFrameProviding;

public interface IDecodedFrame: IDisposable, IReferencedData, IEncodedFrame  {
	int Width { get; }
	int Height { get; }
	byte[] GetLumaPlane();
	byte[] GetChromaPlane();
	FrameId Id { get; }
	ImageData ToImage();
	VideoRequiredTypes RequiredTypes { get; }
}
