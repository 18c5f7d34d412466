public interface IPathChecker
{
    void CreateFolder(string path);
    bool FolderExists(string path);
}
