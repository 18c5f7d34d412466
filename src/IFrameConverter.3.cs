/*
 * Tries to turn a raw frame wrapper into a frame chunk, reporting success through the return
 * value.
 */
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;


public interface IFrameConverter
{
    bool TryConvert(
        RawFrameWrapper frame,
        out FrameChunk chunk
    );
}
