/// <summary>
/// Callback signature taking one flag, raised through the ArchiveStateChanged event of
/// ITrackingSearch.
/// </summary>
public delegate void ArchiveStateChangedHandler(bool noArchive);
