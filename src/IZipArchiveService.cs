/*
 * Zip operations that add files to an archive path singly, in bulk or asynchronously, and extract
 * an archive to a destination. They also zip a ZipItem list into a byte array and unzip a byte
 * array back into a ZipItem list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using static Gardalor.Util.ZipHelper;

public interface IZipArchiveService
{
    void AddEntries(IEnumerable<string> filePaths, string archivePath);
    void AddEntry(string filePath, string archivePath);
    Task AddEntriesAsync(IEnumerable<string> filePaths, string archivePath);
    void ExtractEntry(string archivePath, string destinationPath);
    byte[] Zip(List<ZipItem> zipItems);
    List<ZipItem> UnzipItems(byte[] zippedBytes);
}
