using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

public class ZipArchiveHelper
{
    public static void CreateZip(IEnumerable<String> files, String outputFileFullPath)
    {
        if (String.IsNullOrWhiteSpace(outputFileFullPath))
        {
            throw new ArgumentException("outputFileFullPath");
        }
        SaveZip(files, outputFileFullPath);
    }

    /// <summary>
    /// The output path is not checked here, unlike CreateZip. LongRunning runs the blocking save on
    /// a dedicated thread instead of the pool.
    /// </summary>
    public static async Task CreateZipAsync(IEnumerable<String> files, String outputFileFullPath)
    {
        await Task.Factory.StartNew(() => SaveZip(files, outputFileFullPath), TaskCreationOptions.LongRunning);
    }

    public static void ExtractZip(String zipFilePath, String outputDirectory)
    {
        using (var zip = new Ionic.Zip.ZipFile(zipFilePath))
        {
            // Existing files in the output directory are overwritten without prompting.
            zip.ExtractAll(outputDirectory, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
        }
    }

    private static void SaveZip(IEnumerable<String> files, String outputFileFullPath)
    {
        using (var zip = new Ionic.Zip.ZipFile())
        {
            // The second argument is false, so directory paths are not kept. Every file lands at
            // the archive root, and two files with the same name collide.
            zip.AddFiles(files, false, string.Empty);
            zip.Save(outputFileFullPath);
        }
    }
}
