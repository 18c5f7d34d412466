/// <summary>
/// Writer that reports whether the archive is ready and writes batches of raw frames, returning a
/// success flag.
/// </summary>
public interface IArchiveFrameWriter
{
	bool IsArchiveReady();
	bool WriteFramesToArchive(Gardalor.RealTimeFrameProviding.RawFrameWrapper[] frames);
}
