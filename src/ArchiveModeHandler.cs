/// <summary>
/// Callback signature that takes one boolean, noArchive, and returns nothing.
/// </summary>
public delegate void ArchiveModeHandler(bool noArchive);
