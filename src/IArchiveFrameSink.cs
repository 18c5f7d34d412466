using System;

public interface IArchiveFrameSink
{
    Boolean HasPendingFrames();
    Boolean WriteFramesToArchive(Gardalor.RealTimeFrameProviding.RawFrameWrapper[] frames);
}
