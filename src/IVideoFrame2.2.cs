/*
 * Declares a disposable frame contract exposing source position, size, stride, timestamp, pixel
 * format, key-frame flag, resolution, rotation, quality, a Clone2 copy method, and required and
 * available type flags.
 */
using System;
using Gardalor;

public interface IVideoFrame2 : IDisposable, IReferencedData, ISourceIdentified
{
    int SourceX { get; }
    int SourceY { get; }
    int Width { get; }
    int Height { get; }
    int Stride { get; }
    DateTime Timestamp { get; }
    McPixelFormats Format { get; }
    bool IsKeyFrame2 { get; }
    double HorizontalDpi { get; }
    double VerticalDpi { get; }
    int Rotation { get; }
    int Quality { get; }
    IVideoFrame2 Clone2();
    VideoRequiredTypes RequiredTypes { get; }
    VideoRequiredTypes AvailableTypes { get; }
}
