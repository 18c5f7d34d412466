/*
 * Declares frame contracts for transcoding: decoded and shared-memory video frames that carry
 * metadata and convert to images or bitmaps, raw frame data with an id and size, a transformer for
 * shared-memory frames, a bitmap factory and sound fragment access.
 */
using System;
using System.Drawing;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface IDecodedVideoFrame : IDisposable, IReferencedData, IVideoFrame, IFrameMetadata
{
    ImageData ToImageData();

    Bitmap ToBitmap();

    IDecodedVideoFrame Clone();

    byte[] SerializedContent { get; }
}

public interface IVideoFrameData : IDisposable, IReferencedData, IFrameMetadata
{
    int Width { get; }

    int Height { get; }

    byte[] GetRawData();

    byte[] GetEncodedData();

    FrameId Id { get; }

    ImageData GetImageData();

    VideoRequiredTypes RequiredType { get; }
}

/// <summary>
/// Holds the channel, timestamp, key-frame flag and encoding format for every frame interface that
/// extends it, and is itself IReferencedData and IDisposable.
/// </summary>
public interface IFrameMetadata : IDisposable, IReferencedData
{
    Guid ChannelId { get; }

    DateTime Timestamp { get; }

    bool IsKeyFrame { get; }

    FrameEncodingFormats Format2 { get; }
}

public interface ISharedMemoryVideoFrame : IDisposable, IReferencedData, IVideoFrame, IFrameMetadata, ITransformedVideoFrame
{
    IUnsafeBytes GetUnsafeBytes();

    Bitmap GetBitmap();

    ISharedMemoryVideoFrame Clone();
}

/// <summary>
/// Consumes the shared-memory frame type and returns ITransformedVideoFrame, which
/// ISharedMemoryVideoFrame itself also implements.
/// </summary>
public interface IFrameTransformer
{
    ITransformedVideoFrame TryTransformFrame(ISharedMemoryVideoFrame sharedMemoryVideoFrame);
}

public interface IBitmapFactory
{
    /// <summary>
    /// Stride is passed apart from width, so the byte length of a row can differ from width times
    /// pixel size.
    /// </summary>
    Bitmap CreateBitmap(int width, int height, byte[] data, int stride);
}

public interface ISoundFragmentProvider : IDisposable
{
    IReferencedBytes GetSoundFragment(FrameRef soundFrameRef);

    IReferencedBytes ConvertSoundFragment(FrameRef soundFrameRef, FrameEncodingFormats soundFormat);

    IDecodedSoundFrameReference ResampleSound(IDecodedSoundFrameReference soundFrame, double speed);
}
