using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Defines a Try-pattern conversion of a raw frame into a frame chunk.
/// </summary>
public interface IFrameChunkConverter
{
    bool TryConvert(RawFrameWrapper frame, out FrameChunk chunk);
}
