/*
 * Opens media readers for archive keys with a lock flag, and returns the archive catalog.
 */
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

public interface IMediaReaderSource
{
    IMediaReader<ArchiveMediaKey> OpenReader(ArchiveMediaKey bypass, bool lockMode);
    ArchiveCatalog GetArchiveInfo();
}
