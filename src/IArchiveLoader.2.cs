/// <summary>
/// Contract for loading an archive and later releasing it through UnloadAchive.
/// </summary>
public interface IArchiveLoader
{
    void LoadArchive();
    void UnloadAchive();
}
