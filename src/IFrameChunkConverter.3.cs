/*
 * Try-pattern conversion of a raw frame into a chunk, reporting success as a bool.
 */
using Gardalor.RealTimeFrameProviding;

public interface IFrameChunkConverter
{
    bool TryConvert(RawFrameWrapper frame, out IFrameChunk chunk);
}
