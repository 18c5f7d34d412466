using Gardalor;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Writer that reports whether it is ready and writes a batch of raw frames, returning a bool.
/// </summary>
public interface IRawFrameArchiveWriter
{
    bool IsReady();
    bool WriteFramesToArchive(RawFrameWrapper[] frames);
}
