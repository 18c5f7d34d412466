/*
 * Frame contract exposing image geometry, pixel format, bit depth, capture time and sequence data,
 * plus Copy returning another frame object.
 */
using System;

/// <summary>
/// Интерфейс видеокадра, который содержит указатели на сырые данные
/// </summary>
public interface IFrameBase : IDisposable, Gardalor.IReferencedData, IDataHandle
{
    /// <summary>
    /// IDataHandle already supplies SourceId, Timestamp and IsKeyFrame, so CaptureTime here is a
    /// separate time value.
    /// </summary>
    int FrameIndex { get; }
    int SequenceNumber { get; }
    int Width { get; }
    int Height { get; }
    int Stride { get; }
    DateTime CaptureTime { get; }
    Gardalor.McPixelFormats Format { get; }
    bool IsCompressed { get; }
    double DpiX { get; }
    double DpiY { get; }
    int Channels { get; }
    int BitDepth { get; }
    IFrameBase Copy();
    Gardalor.VideoRequiredTypes RequiredTypes { get; }
    Gardalor.VideoRequiredTypes OptionalTypes { get; }
}
