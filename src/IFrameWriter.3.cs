/*
 * Writes raw frames and returns success; one overload also outputs a byte count.
 */
using Gardalor.RealTimeFrameProviding;

public interface IFrameWriter
{
    bool TryWriteAsync(RawFrameWrapper frame);
    bool TryWriteAsync(RawFrameWrapper frame, out int bytesForWriting);
}
