/*
 * Disposable, reference-tracked decoded frame that exposes its size, two byte accessors, its frame
 * id, image data and required types.
 */
using System;

public interface IDecodedFrame : IDisposable, Gardalor.IReferencedData, IReferencedFrame
{
    int Width { get; }
    int Height { get; }
    byte[] GetRawBytes();
    byte[] GetBytes();
    Gardalor.RealTimeFrameProviding.FrameId Id { get; }
    Gardalor.ImageData GetImageData();
    Gardalor.VideoRequiredTypes RequiredTypes { get; }
}
