/// <summary>
/// Делегат, вызываемый при окончании поиска в архиве
/// </summary>
/// <param name="noArchive">true - если в архиве нет записей</param>
public delegate void ArchiveToggleHandler(bool noArchive);
