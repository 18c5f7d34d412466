/*
 * Classifies the running platform from its PlatformID; MacOSX counts as neither.
 */
using System;

// ReSharper disable once CheckNamespace
public static class OperatingSystemExtensions
{
    public static bool IsUnix(this OperatingSystem os)
    {
        return os.Platform == PlatformID.Unix;
    }

    public static bool IsWindows(this OperatingSystem os)
    {
        var platformId = os.Platform;
        // All four Windows platform IDs count as Windows.
        return platformId == PlatformID.Win32NT 
                          || platformId == PlatformID.Win32S 
                          || platformId == PlatformID.Win32Windows 
                          || platformId == PlatformID.WinCE;
    }
}
