/*
 * Contract with two write attempts on a frame wrapper; the second also reports a byte count.
 */
using Gardalor.RealTimeFrameProviding;

public interface IFrameWriter2
{
	bool TryWriteAsync(RawFrameWrapper frame);
	bool TryWriteAsync(RawFrameWrapper frame, out int bytesForWriting);
}
