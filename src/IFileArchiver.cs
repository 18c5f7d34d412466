/*
 * File archiving helpers: pack files into an archive synchronously or asynchronously, unpack an
 * archive into a folder, and copy or move single files.
 */
using ZipItem = Gardalor.Util.ZipHelper.ZipItem;

public interface IFileArchiver
{
    void WriteFiles(System.Collections.Generic.IEnumerable<string> filePaths, string archivePath);
    void CopyFile(string sourcePath, string destinationPath);
    System.Threading.Tasks.Task WriteFilesAsync(System.Collections.Generic.IEnumerable<string> filePaths, string archivePath);
    void MoveFile(string sourcePath, string destinationPath);
    void UnpackToFolder(string archivePath, string targetDirectoryPath);
    /// <summary>
    /// Zip and UnzipItems work on byte arrays instead of paths, so ZipItem lists go to and from
    /// bytes with no archive file involved.
    /// </summary>
    byte[] Zip(System.Collections.Generic.List<ZipItem> zipItems);
    System.Collections.Generic.List<ZipItem> UnzipItems(byte[] zippedBytes);
}
