/// <summary>
/// What an archive tells about itself as a whole (IArchiveStorage.GetArchiveSummary,
/// IArchiveReaderService.GetArchiveInfo); no caller reads a member of it yet.
/// </summary>
public class ArchiveInfo2
{
}
