/*
 * Decoded video frame that gives its original and current size, stride, timestamp, pixel format,
 * scale and offsets. It can clone itself and reports required and available video types.
 */
using System;
using Gardalor;

#pragma warning disable 1591
#pragma warning disable 1591
public interface IVideoFrame :
    IDisposable,
    IReferencedData,
    IDecodedFrame
{
    int OriginalWidth { get; }

    int OriginalHeight { get; }

    int Width { get; }

    int Height { get; }

    int Stride { get; }

    /// <summary>
    /// Declared next to the inherited TimeStamp, which differs from it only in letter case.
    /// </summary>
    DateTime Timestamp { get; }

    McPixelFormats Format { get; }

    bool IsScaled { get; }

    double ScaleX { get; }

    double ScaleY { get; }

    int OffsetX { get; }

    int OffsetY { get; }

    IVideoFrame Clone();

    VideoRequiredTypes RequiredTypes { get; }

    VideoRequiredTypes AvailableTypes { get; }
}
#pragma warning restore 1591
