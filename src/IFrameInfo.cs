/*
 * Describes an image frame: its stride, length and size, bit depth, pixel format, capture time,
 * DPI, offsets, key-frame flag, and required and optional video types. It can also create a copy
 * of itself.
 */
using Gardalor;
using System;

public interface IFrameInfo : IEncodedFrame
{

    int StrideBytes { get; }
    int DataLength { get; }
    int Width { get; }
    int Height { get; }

    int BitsPerPixel { get; }

    DateTime CaptureTime { get; }

    McPixelFormats Format { get; }

    bool IsKeyFrame2 { get; }
    double HorizontalDpi { get; }
    double VerticalDpi { get; }
    int OffsetX { get; }
    int OffsetY { get; }

    IFrameInfo CreateCopy();

    VideoRequiredTypes RequiredTypes { get; }
    VideoRequiredTypes OptionalTypes { get; }
}
