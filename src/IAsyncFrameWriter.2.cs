/*
 * Frame writing contract returning success as bool; one overload also reports a byte count.
 */
using Gardalor.RealTimeFrameProviding;

public interface IAsyncFrameWriter
{
    bool TryWriteAsync(RawFrameWrapper frame);
    bool TryWriteAsync(RawFrameWrapper frame, out int bytesForWriting);
}
