/// <summary>
/// Disposable video frame that is also IReferencedData and IFrameInfo. It exposes source, geometry,
/// timing, format and scale data, and Clone returns another IVideoFrame.
/// </summary>
public interface IVideoFrame : System.IDisposable, Gardalor.IReferencedData, IFrameInfo {
    int ChannelNumber { get; }

    int StreamIndex { get; }

    int Width { get; }

    int Height { get; }

    int Index { get; }

    System.DateTime Timestamp { get; }

    Gardalor.McPixelFormats Format { get; }

    bool IsKeyFrame2 { get; }

    double Scale { get; }

    double Offset { get; }

    int RegionX { get; }

    int RegionY { get; }

    IVideoFrame Clone();

	Gardalor.VideoRequiredTypes RequiredTypes { get; }

	Gardalor.VideoRequiredTypes RequestedTypes { get; }
}
