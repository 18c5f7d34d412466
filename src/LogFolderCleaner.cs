using System;
using System.IO;
using System.Linq;

/// <summary>
/// Removes the oldest log files under the logs folder until the folder fits its size limit.
/// </summary>
public static class LogFolderCleaner
{
    /// <summary>
    /// Deletes files, oldest first, while the size is above maxSize; files that can't be deleted
    /// (still open) are skipped. Returns the size left.
    /// </summary>
    public static long RemoveOldFiles(long currentSize, long maxSize, string folder)
    {
        if (currentSize <= maxSize || !Directory.Exists(folder))
            return currentSize;

        var files = new DirectoryInfo(folder).GetFiles("*", SearchOption.AllDirectories)
            .OrderBy(fi => fi.LastWriteTimeUtc)
            .ToArray();
        foreach (var file in files)
        {
            if (currentSize <= maxSize)
                break;
            try
            {
                long length = file.Length;
                file.Delete();
                currentSize -= length;
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
        return currentSize;
    }
}
