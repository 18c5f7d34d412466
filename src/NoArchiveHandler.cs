/// <summary>
/// Delegate taking one bool, noArchive, and returning nothing.
/// </summary>
public delegate void NoArchiveHandler(bool noArchive);
