public interface IArchiveMediaProvider
{
    Gardalor.NewArchive.IMediaReader<ArchiveMediaKey> OpenMediaReader(ArchiveMediaKey p0, bool p1);
    ArchiveCatalog GetArchiveInfo();
    
}
