/*
 * Try-pattern conversion of a raw frame wrapper into a frame chunk.
 */
using Gardalor.RealTimeFrameProviding;

public interface IFrameChunkConverter {
    bool TryConvert(RawFrameWrapper frame, out IFrameChunk chunk);
}
