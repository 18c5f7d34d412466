using System.IO;

namespace Gardalor.Config
{
    /// <summary>
    /// File checks for configuration files read by plugins.
    /// </summary>
    public static class FileExchangeHelper
    {
        public static bool FileExists(string path)
        {
            return File.Exists(path);
        }
    }
}
