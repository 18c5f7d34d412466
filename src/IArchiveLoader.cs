/// <summary>
/// Contract to load an archive and to unload it again.
/// </summary>
public interface IArchiveLoader
{
    void LoadArchive();
    void UnloadAchive();
}
