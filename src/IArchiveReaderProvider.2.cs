/*
 * Creates media readers over ArchiveMediaFrame values from a start frame, in the direction set by
 * the forward flag, and exposes an ArchiveSearchHandle.
 */
using Gardalor.NewArchive;
using System.ServiceModel;
using Gardalor;

public interface IArchiveReaderProvider
{
    IMediaReader<ArchiveMediaFrame> CreateMediaReader(ArchiveMediaFrame startFrame, bool forward);
    ArchiveSearchHandle GetArchiveInfo();
}
