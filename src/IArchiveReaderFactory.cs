/*
 * Factory contract creating a media reader for an archive key, with a DVR flag, and exposing an
 * archive catalog.
 */
using Gardalor.NewArchive;

public interface IArchiveReaderFactory
{
	IMediaReader<ArchiveMediaKey> CreateMediaReader(ArchiveMediaKey archiveId, bool isDvr);
	ArchiveCatalog GetArchiveInfo();
}
