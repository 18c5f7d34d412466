/*
 * Disposable, referenced video frame buffer that describes its pixel layout (stride, size, width,
 * height, depth, format), timestamp, key-frame flag, scale, quality, offsets and required types,
 * and can clone itself.
 */
using System;

public interface IVideoFrameBuffer : IDisposable, Gardalor.IReferencedData, IFrameMetadata
{
    int Stride { get; }
    int Size { get; }
    int Width { get; }
    int Height { get; }
    int Depth { get; }
    DateTime Timestamp { get; }
    Gardalor.McPixelFormats Format { get; }
    bool IsKeyFrame { get; }
    double Scale { get; }
    double Quality { get; }
    int OffsetX { get; }
    int OffsetY { get; }
    IVideoFrameBuffer Clone();
    Gardalor.VideoRequiredTypes RequiredTypes { get; }
    Gardalor.VideoRequiredTypes ExtraRequiredTypes { get; }
}
