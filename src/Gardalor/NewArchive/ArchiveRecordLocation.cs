namespace Gardalor.NewArchive
{
    /// <summary>
    /// Where a record of the archive lies, as IArchiveQueryService.LocateRecord hands it out. No
    /// caller reads a member of it yet.
    /// </summary>
    public sealed class ArchiveRecordLocation
    {
    }
}
