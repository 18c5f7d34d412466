/*
 * Try-style conversion of a raw frame wrapper into a video chunk.
 */
using Gardalor.RealTimeFrameProviding;

public interface IFrameConverter
{
    bool TryConvert(RawFrameWrapper frame, out VideoChunk chunk);
}
