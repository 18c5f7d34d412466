/*
 * Declares small frame-pipeline contracts: per-channel video, audio and sync flags, a try-style
 * converter from raw frames to chunks, an internal decoder lookup, and a display that takes either
 * a pixel buffer pointer or a device buffer.
 */
using System;
using Gardalor;
using DirectView = Gardalor.DirectView;
using RealTimeFrameProviding = Gardalor.RealTimeFrameProviding;

public struct ChannelFlags
{
    public bool HasVideo;
    public bool HasAudio;
    public bool IsSynchronized;
}

public interface IFrameChunkConverter
{
    /// <summary>
    /// C# requires chunk to be assigned even when the result is false, so check the bool before
    /// using chunk.
    /// </summary>
    bool TryConvert(RealTimeFrameProviding.RawFrameWrapper frame, out FrameChunk chunk);
}

internal interface ITryGetProvider
{
    FrameDecoder GetCurrentDecoder();
    bool TryGetDecoder(out FrameDecodeResult result);
}

public interface IFrameDisplay
{
    bool DisplayBytes(DateTime frameTimeUtc, int frameWidth, int frameHeight, int frameStride, McPixelFormats frameFormat, IntPtr decodedBytesPtr);
    bool DisplayTexture(DateTime frameTimeUtc, DirectView.Base.IDirectViewDeviceBuffer directViewDeviceBuffer);
}
