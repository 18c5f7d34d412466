/*
 * Disposable video frame contract that exposes offsets, size, stride and padding, capture time,
 * pixel format, flip, scale, rotation and a channel number. It also supports cloning and reports
 * both required and provided video types.
 */
using System;
using Gardalor;

public interface IVideoFrame : IDisposable, IReferencedData, IFrameMetadata
{
    int OffsetX { get; }
    int OffsetY { get; }
    int Width { get; }
    int Height { get; }
    int Channel { get; }
    DateTime CaptureTime { get; }
    McPixelFormats Format { get; }
    bool IsFlipped { get; }
    double Scale { get; }
    double Rotation { get; }
    int Stride { get; }
    int Padding { get; }
    IVideoFrame Clone();
    VideoRequiredTypes RequiredTypes { get; }
    VideoRequiredTypes ProvidedTypes { get; }
}
