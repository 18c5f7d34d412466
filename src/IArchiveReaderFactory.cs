using Gardalor.NewArchive;

/// <summary>
/// Creates media readers for archive ids, live or DVR.
/// </summary>
public interface IArchiveReaderFactory
{
	IMediaReader<ArchiveId> CreateMediaReader(ArchiveId archiveId, bool isDvr);
	ArchiveInfo2 GetArchiveInfo();
}
