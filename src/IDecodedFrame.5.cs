/*
 * Disposable, reference-counted decoded frame contract exposing its size, pixel and metadata
 * bytes, an id, and conversion to image data.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface IDecodedFrame : IDisposable, IReferencedData, IDataHandle
{
    int Width { get; }

    int Height { get; }

    byte[] GetPixelData();

    byte[] GetMetadata();

    FrameId Id { get; }

    ImageData ToImageData();

    VideoRequiredTypes RequiredTypes { get; }
}
