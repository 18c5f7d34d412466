/// <summary>
/// Internal file access: open a file by path and mode string, check whether a copy can be made, and
/// test existence.
/// </summary>
internal interface IFileAccessor {
    _W7B9wWDNDPNpIpRcCYPhls0CmsQ OpenFile(string path, string mode);
    bool CanCopyFile(string sourcePath, string destinationPath);
    bool FileExists(string path);
}
