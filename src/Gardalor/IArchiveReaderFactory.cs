/*
 * Contract producing a media reader keyed by MediaFrame, read-only on request, plus the archive
 * info.
 */
namespace Gardalor
{
    public interface IArchiveReaderFactory
    {
        Gardalor.NewArchive.IMediaReader<MediaFrame> CreateMediaReader(
            MediaFrame frame, bool readOnly);
        ArchiveInfo2 GetArchiveInfo();
    }
}
