/*
 * Contract with a pending-frames query and a batch write of frame wrappers that reports its
 * outcome as a bool.
 */
using Gardalor.RealTimeFrameProviding;

public interface IArchiveFrameWriter
{
	bool HasPendingFrames();
	bool WriteFramesToArchive(RawFrameWrapper[] frames);
}
