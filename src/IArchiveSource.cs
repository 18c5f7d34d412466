/*
 * Source contract returning archive info data and opening a media reader for a given FrameSource.
 */
using Gardalor.NewArchive;

public interface IArchiveSource
{
    ArchiveInfoData GetArchiveInfo();

    IMediaReader<FrameSource> OpenMediaReader(FrameSource fragmentInfo, bool streamOnlySoundNewArchiveMedias);
}
