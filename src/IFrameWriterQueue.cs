/// <summary>
/// Queue that takes raw frames through try-write calls; one overload also outputs a byte count.
/// </summary>
public interface IFrameWriterQueue
{
	bool TryWriteAsync(Gardalor.RealTimeFrameProviding.RawFrameWrapper frame);
	bool TryWriteAsync(Gardalor.RealTimeFrameProviding.RawFrameWrapper frame, out int bytesForWriting);
}
