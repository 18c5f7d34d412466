/// <summary>
/// Callback that reports whether no archive is available.
/// </summary>
public delegate void NoArchiveHandler(bool noArchive);
