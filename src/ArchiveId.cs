/// <summary>
/// Names one archive that a reader or cursor is opened on (IArchiveStorage.OpenReader, OpenCursor);
/// no caller reads a member of it yet.
/// </summary>
public struct ArchiveId
{
}
