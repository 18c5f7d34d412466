/// <summary>
/// Callback type that takes one flag named noArchive and returns nothing.
/// </summary>
public delegate void ArchiveModeChangedHandler(bool noArchive);
