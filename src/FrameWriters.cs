/*
 * Frame-writing contracts: single frames, optionally reporting bytes for writing, and batched
 * archive writes gated by IsWritable.
 */
using Gardalor.RealTimeFrameProviding;

public interface IFrameWriter
{
    bool TryWriteAsync(RawFrameWrapper frame);
    bool TryWriteAsync(RawFrameWrapper frame, out int bytesForWriting);
}

public interface IArchiveFrameWriter
{
    bool IsWritable();
    bool WriteFramesToArchive(RawFrameWrapper[] frames);
}
