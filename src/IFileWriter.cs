/// <summary>
/// Writes content to a path, flushes, closes, and deletes by path.
/// </summary>
public interface IFileWriter
{
    void Write(string path, string content);
    void Flush();
    void Close();
    void Delete(string path);
}
