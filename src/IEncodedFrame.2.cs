/*
 * Disposable frame that also implements IReferencedData and IFrameMetadata. It exposes size, id,
 * pixel and compressed bytes, ImageData conversion and required video types.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface IEncodedFrame : IDisposable, IReferencedData, IFrameMetadata
{
    int Width { get; }
    int Height { get; }
    byte[] GetPixelData();
    byte[] GetCompressedData();
    FrameId Id { get; }
    ImageData ToImageData();
    VideoRequiredTypes RequiredTypes { get; }
}
