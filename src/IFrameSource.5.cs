/*
 * Frame with width and height, separate pixel and chroma byte arrays, a FrameId, ImageData access
 * and VideoRequiredTypes, layered on IFrameMetadata.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface IFrameSource : IDisposable, IReferencedData, IFrameMetadata
{
    Int32 Width { get; }
    Int32 Height { get; }
    Byte[] GetPixelData();
    Byte[] GetChromaData();
    FrameId Id { get; }
    ImageData GetImage();
    VideoRequiredTypes RequiredTypes { get; }
}
