/*
 * Tests an OperatingSystem's PlatformID: only Unix counts as Unix, so MacOSX fails both checks,
 * while Windows covers Win32NT, Win32S, Win32Windows and WinCE.
 */
using System;

public static class OperatingSystemExtensions
{
    public static bool IsUnix(this OperatingSystem os)
    {
        if (os.Platform == PlatformID.Unix)
            return true;
        return false;
    }

    public static bool IsWindows(this OperatingSystem os)
    {
        var platform = os.Platform;
        return platform == PlatformID.Win32NT
            || platform == PlatformID.Win32S
            || platform == PlatformID.Win32Windows
            || platform == PlatformID.WinCE;
    }
}
