/*
 * Builds version and program name strings, adding an edition description for the Ultra2019,
 * Enterprise and Ultra editions and a suffix marking special or non-release builds. The
 * non-release check scans the branch names supplied by GitInfoReader.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Gardalor.ClientServer;
using Gardalor.Config;

public static class VersionFormatter
{
    /// <summary>
    /// IsPrerelease computes HasNonReleaseBranch on its first read and returns the stored result
    /// afterwards.
    /// </summary>
    private static bool _isPrereleaseComputed;
    private static bool _isPrerelease;

    public static bool IsPrerelease
    {
        get
        {
            if (_isPrereleaseComputed)
            {
                return _isPrerelease;
            }

            _isPrerelease = HasNonReleaseBranch();
            _isPrereleaseComputed = true;

            return _isPrerelease;
        }
    }

    public static string FormatServerVersion(ServerInfo serverInfo)
    {
        ProductEditions edition = serverInfo.LicenseParameters.ProductEdition;

        bool shouldAddProductEdition = edition == ProductEditions.Ultra2019 ||
                                       edition == ProductEditions.Enterprise ||
                                       edition == ProductEditions.Ultra;

        // For example, server version 5.0 marked special with the Enterprise edition described as
        // D gives '5.0S (D)', while other editions give '5.0S'.
        string special = GetVersionSuffix(serverInfo);
        string description = GetEnumDescription(edition);

        if (!shouldAddProductEdition)
        {
            return $"{serverInfo.ServerVersion}{special}";
        }

        return $"{serverInfo.ServerVersion}{special} ({description})";
    }

    public static string GetProgramName(ProductEditions productEdition, string programName, string version)
    {
        // Unlike the server overload, this suffix comes from the branch names, which are parsed
        // again on each call.
        string special = GetVersionSuffix();
        string description = GetEnumDescription(productEdition);

        switch (productEdition)
        {
            case ProductEditions.Ultra2019:
            case ProductEditions.Enterprise:
            case ProductEditions.Ultra:
                return $"{programName} {description} {version}{special}";
            default:
                // For example, programName Viewer and version 2.0 on a non-release branch give
                // 'Viewer 2.0s'.
                return $"{programName} {version}{special}";
        }
    }

    private static string GetVersionSuffix()
    {
        if (!HasNonReleaseBranch())
        {
            return string.Empty;
        }

        return "s";
    }

    private static bool HasNonReleaseBranch()
    {
        bool debugExists = false;
        foreach (RepositoryInfo commitInfo in GitInfoReader.ReadRepositoryInfo())
        {
            // One branch name lacking 'release' in any letter case is enough to return true; an
            // empty list returns false.
            if (commitInfo.BranchName.IndexOf("release", StringComparison.InvariantCultureIgnoreCase) < 0)
            {
                debugExists = true;
            }
        }

        return debugExists;
    }

    private static string GetVersionSuffix(ServerInfo serverInfo)
    {
        if (!serverInfo.IsSpecialVersion)
        {
            return string.Empty;
        }

        return "S";
    }

    private static string GetEnumDescription(Enum value)
    {
        MemberInfo[] memInfo = value.GetType().GetMember(value.ToString());
        // A value with no named member, such as an undefined number, finds no member here, so its
        // text form is used.
        if (memInfo.Length == 0)
        {
            return value.ToString();
        }

        object[] attributes = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
        if (attributes.Length > 0)
        {
            return ((DescriptionAttribute)attributes[0]).Description;
        }

        return value.ToString();
    }
}
