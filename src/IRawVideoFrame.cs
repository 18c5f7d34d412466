/*
 * Raw video frame contract covering image geometry, channel count, depth, stride, pixel format,
 * capture time, key-frame flag, zoom, rotation and offsets, plus required and result types. Clone
 * returns another IRawVideoFrame.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface IRawVideoFrame : IDisposable, IReferencedData, IReferencedFrame
{
    int Channels { get; }
    int Depth { get; }
    int Width { get; }
    int Height { get; }
    int Stride { get; }
    DateTime CaptureTime { get; }
    McPixelFormats Format { get; }
    bool IsKeyFrame { get; }
    double Zoom { get; }
    double Rotation { get; }
    int OffsetX { get; }
    int OffsetY { get; }

    IRawVideoFrame Clone(
        );

    VideoRequiredTypes RequiredTypes
    {
        get;
    }

    VideoRequiredTypes ResultTypes { get; }
}
