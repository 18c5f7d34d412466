/*
 * Contract for non-blocking frame writes that report whether each frame was accepted.
 */
using Gardalor.RealTimeFrameProviding;

public interface IArchiveFramesWriterStream
{
	bool TryWriteAsync(RawFrameWrapper frame);

	/// <summary>
	/// This overload also returns through bytesForWriting a byte count for the write.
	/// </summary>
	bool TryWriteAsync(RawFrameWrapper frame, out int bytesForWriting);
}
