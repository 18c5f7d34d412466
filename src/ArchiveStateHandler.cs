/// <summary>
/// Сигнатура метода, возвращение флага удаления без кадров.
/// </summary>
public delegate void ArchiveStateHandler(bool noArchive);
