/*
 * Path helpers: one expresses an absolute target path relative to a base path via Uri, the other
 * trims a trailing colon and backslash from a drive name.
 */
using System;
using System.IO;

namespace Gardalor.Util
{
    public static class PathUtils
    {
        public static string MakeRelativePath(string fromPath, string toPath)
        {
            if (string.IsNullOrEmpty(fromPath))
            {
                throw new ArgumentNullException("fromPath");
            }

            if (string.IsNullOrEmpty(toPath))
            {
                throw new ArgumentNullException("toPath");
            }

            // Both paths must be absolute for these Uri constructors; a base without a trailing
            // separator counts as a file, so its last segment is dropped when relating.
            var fromUri = new Uri(fromPath);
            var toUri = new Uri(toPath);

            if (fromUri.Scheme != toUri.Scheme)
            {
                return toPath;
            }

            var relativeUri = fromUri.MakeRelativeUri(toUri);
            var relativePath = Uri.UnescapeDataString(relativeUri.ToString());

            if (toUri.Scheme.ToUpperInvariant() == "FILE")
            {
                // Uri results use forward slashes; for file paths they are switched to the
                // platform separator.
                relativePath = relativePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            }
            return relativePath;
        }

        public static string GetCorrectDriveName(string drName)
        {
            // Drops the last two characters only when they are ':' and '\' and the string is
            // longer than two, so "C:\" becomes "C" while ":\" is returned as is.
            if (!string.IsNullOrEmpty(drName) && drName.Length > 2 && drName[drName.Length - 2] == ':' && drName[drName.Length - 1] == '\\')
                return drName.Substring(0, drName.Length - 2);
            return drName;
        }
    }
}
