/*
 * Checks whether a URI's host lies in the checked domain by comparing its last two dot-separated
 * labels with a fixed suffix.
 */
using System;

public static class HostDomainChecker
{
    public static bool IsMacroscopHost(Uri uri)
    {
        return GetTldAddress(uri) == _hostSuffix;
    }

    // TLD - Top Level Domain
    private static string GetTldAddress(Uri uri)
    {
        var serverLevels = uri.Host.Split('.');
        if (serverLevels.Length <= 2)
        {
            return uri.Host;
        }

        // For api.macroscop.com this yields macroscop.com. A host of two or fewer labels is
        // compared whole.
        var lastLevel = serverLevels[serverLevels.Length - 2];
        var tldLevel = serverLevels[serverLevels.Length - 1];
        return $"{lastLevel}.{tldLevel}";
    }

    private static string _hostSuffix = "macroscop.com";
}
