public interface IArchiveLoadable
{
    void LoadArchive();
    void UnloadAchive();
}
