using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

public interface IMediaReaderSource
{
    /// <summary>
    /// lockMode sets how the reader locks the archive.
    /// </summary>
    IMediaReader<ArchiveRecordKey> OpenReader(ArchiveRecordKey bypass, bool lockMode);
    ArchiveInfo GetArchiveInfo();
}
