/// <summary>
/// Contract with two parameterless void operations, one to load and one to unload.
/// </summary>
public interface IArchiveLoader
{
    void LoadArchive();
    void UnloadAchive();
}
