/*
 * Try-pattern conversion of a raw frame wrapper into a media chunk, with the result returned
 * through the out parameter.
 */
using Gardalor.RealTimeFrameProviding;

public interface IChunkConverter
{
    bool TryConvert(RawFrameWrapper frame, out MediaChunk chunk);
}
