/*
 * Contract that reports whether the archive is writable and writes a batch of raw frames,
 * returning a success flag.
 */
namespace Gardalor
{
    public interface IArchiveFrameWriter2
    {
        bool IsWritable();
        bool WriteFramesToArchive(Gardalor.RealTimeFrameProviding.RawFrameWrapper[] frames);
    }
}
