using Gardalor.RealTimeFrameProviding;

public interface IFrameChunkConverter
{
    bool TryConvert(RawFrameWrapper frame, out AudioChunk chunk);
}
