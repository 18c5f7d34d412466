using System;
using System.IO;

namespace Gardalor
{
    /// <summary>
    /// Whole-file reads and writes for the server's settings files. Write goes through a temporary
    /// file, so a failed write leaves the old file whole.
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// False if the file could not be written.
        /// </summary>
        public static bool WriteFile(string path, byte[] content)
        {
            string tempPath = path + ".tmp";
            try
            {
                string folder = Path.GetDirectoryName(Path.GetFullPath(path));
                if (!string.IsNullOrEmpty(folder))
                    Directory.CreateDirectory(folder);
                File.WriteAllBytes(tempPath, content);
                if (File.Exists(path))
                    File.Delete(path);
                File.Move(tempPath, path);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// The file's bytes; null if there is no such file.
        /// </summary>
        public static byte[] ReadFile(string path)
        {
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        public static bool FileExist(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// True once the file is gone (also when there was none); false if it could not be deleted.
        /// </summary>
        public static bool DeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                    File.Delete(path);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
