/*
 * Archive sink: callers can ask CanWrite before writing a batch of frames.
 */
using Gardalor.RealTimeFrameProviding;

public interface IFrameArchiveWriter
{
    bool CanWrite();

    bool WriteFramesToArchive(RawFrameWrapper[] frames);
}
