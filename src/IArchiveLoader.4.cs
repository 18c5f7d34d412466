/// <summary>
/// Two-call contract, LoadArchive and UnloadAchive, neither of which takes arguments or returns a
/// value.
/// </summary>
public interface IArchiveLoader
{
    void LoadArchive();
    void UnloadAchive();
}
