/*
 * Frees log space by deleting known log files from subfolders of the log folder, oldest first,
 * until the tracked total drops to the limit.
 */
using System.IO;
using System.Linq;

public static class LogFilesCleaner
{
    #region Константы
    private static readonly string[] AllLogFiles = new[]
    {
        "DevConInfo.log", "DevConInfo.log.1", "DevConInfo.log.2",
        "Performance.log", "Performance.log.1", "Performance.log.2",
        "DevConError.log", "DevConError.log.1", "DevConError.log.2",
        "Application.log", "Application.log.1", "Application.log.2",
        "Error.log",
        "ConfigStorage_Error.log", "ConfigStorage_Error.log.1", "ConfigStorage_Error.log.2",
        "ArchiveInfo.log", "ArchiveInfo.log.1", "ArchiveInfo.log.2",
        "ArchiveError.log", "ArchiveError.log.1", "ArchiveError.log.2",
        "!_System_!.log", "!_System_!.log.1", "!_System_!.log.2",
        "archive.blog", "archive.blog.1", "archive.blog.2",
        "channels.blog", "channels.blog.1", "channels.blog.2",
        "guids.blog"
    };
    #endregion

    #region Public static methods
    /// <summary> 
    /// Удаление старых лог-файлов. Удаление производится, если суммарный размер файлов не укладывается в maxLogSize
    /// </summary>
    public static long DeleteOldLogFiles(long currentLogFilesSize, long maxLogSize, string logFolderPath)
    {
        try
        {
            var logs = new DirectoryInfo(logFolderPath);
            var dirs = logs.GetDirectories();
            // Sorting by creation time puts the oldest folders first; the loop bound of Length - 1
            // means the newest folder is never cleaned.
            System.Array.Sort(dirs, (a, b) => a.CreationTime.CompareTo(b.CreationTime));
            // The size check sits in the loop condition, so cleaning stops after the first folder
            // that brings the total to maxLogSize or below; if the total is already within the
            // limit, nothing is deleted.
            for (int i = 0, n = dirs.Length - 1; currentLogFilesSize > maxLogSize && i < n; ++i)
            {
                var dir = dirs[i];
                if (!dir.Exists)
                    continue;

                // Only files named in AllLogFiles are deleted; the other files are kept.
                foreach (var file in dir.GetFiles().Where(fileInfo => AllLogFiles.Contains(fileInfo.Name)))
                {
                    try
                    {
                        file.Delete();
                        // Each deleted file's length is subtracted, and files that cannot be
                        // deleted are skipped without changing the total; any error listing
                        // folders ends the cleanup and returns the total reached so far.
                        currentLogFilesSize -= file.Length;
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }
        catch (System.Exception)
        {
        }
        return currentLogFilesSize;
    }
    #endregion
}
