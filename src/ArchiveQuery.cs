/// <summary>
/// What an archive cursor is to walk through (IArchiveStorage.OpenCursor); no caller sets a member
/// of it yet.
/// </summary>
public class ArchiveQuery
{
}
