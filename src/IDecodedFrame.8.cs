/*
 * Decoded frame exposing sample count, bit depth, two raw buffers, frame id, image data and
 * required types.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface IDecodedFrame : IDisposable, IReferencedData, IReferencedFrame
{
    int SampleCount { get; }
    int BitDepth { get; }

    byte[] GetPrimaryBuffer();

    byte[] GetSecondaryBuffer();

    FrameId FrameId { get; }

    new ImageData GetImageData();

    VideoRequiredTypes RequiredTypes { get; }
}
