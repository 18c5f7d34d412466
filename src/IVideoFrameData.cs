using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface IVideoFrameData : IDisposable, IReferencedData, IMediaFrame
{
    int Width { get; }
    int Height { get; }

    byte[] GetHeaderBytes();
    byte[] GetDataBytes();
    FrameId Id { get; }

    ImageData GetImage();

    VideoRequiredTypes RequiredTypes { get; }
}
