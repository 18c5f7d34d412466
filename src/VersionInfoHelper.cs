/*
 * Builds version labels for a server and for the program name. The server label appends "S" when
 * ServerInfo.IsSpecialVersion is set. The program name appends "s" when any repository branch from
 * GitInfoReporter lacks "release". Both show the edition's Description text only for Ultra2019,
 * Enterprise and Ultra. HasNonReleaseComponents caches the branch check after its first read, but
 * GetVersionSuffix() repeats the check on each call.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Gardalor.ClientServer;
using Gardalor.Config;

public static class VersionInfoHelper
{
    /// <summary>
    /// These two flags form the cache for HasNonReleaseComponents; once _isNonReleaseChecked is
    /// true, the stored result is returned without checking again.
    /// </summary>
    private static bool _isNonReleaseChecked;
    private static bool _hasNonReleaseComponents;

    public static bool HasNonReleaseComponents
    {
        get
        {
            if (_isNonReleaseChecked)
                return _hasNonReleaseComponents;

            _hasNonReleaseComponents = CheckNonReleaseComponents();
            _isNonReleaseChecked = true;
            return _hasNonReleaseComponents;
        }
    }

    public static string GetServerVersionLabel(ServerInfo serverInfo)
    {
        ProductEditions edition = serverInfo.LicenseParameters.ProductEdition;
        bool showEdition = edition == ProductEditions.Ultra2019
                           || edition == ProductEditions.Enterprise
                           || edition == ProductEditions.Ultra;

        string suffix = GetVersionSuffix(serverInfo);
        string editionName = GetEnumDescription(edition);

        if (!showEdition)
            return serverInfo.ServerVersion + suffix;

        // For example, version "2.1", a special version and an edition described as "X" give "2.1S
        // (X)".
        return serverInfo.ServerVersion + suffix + " (" + editionName + ")";
    }

    public static string GetProgramName(ProductEditions productEdition, string programName, string version)
    {
        string suffix = GetVersionSuffix();
        string editionName = GetEnumDescription(productEdition);
        bool showEdition = productEdition == ProductEditions.Ultra2019
                           || productEdition == ProductEditions.Enterprise
                           || productEdition == ProductEditions.Ultra;

        if (!showEdition)
            return programName + " " + version + suffix;

        // For example, "App", edition "E", version "1.0" and a non-release branch give "App E
        // 1.0s".
        return programName + " " + editionName + " " + version + suffix;
    }

    private static string GetVersionSuffix() => CheckNonReleaseComponents() ? "s" : string.Empty;

    /// <summary>
    /// The loop never breaks, and any branch without "release", in any letter case, sets true.
    /// "feature/x" gives true, "Release/2" gives false, and an empty list gives false.
    /// </summary>
    private static bool CheckNonReleaseComponents()
    {
        bool result = false;
        foreach (RepositoryInfo repository in GitInfoReporter.GetRepositories())
        {
            if (repository.BranchName.IndexOf("release", StringComparison.InvariantCultureIgnoreCase) < 0)
                result = true;
        }
        return result;
    }

    private static string GetVersionSuffix(ServerInfo serverInfo) => serverInfo.IsSpecialVersion ? "S" : string.Empty;

    /// <summary>
    /// Looks up the enum member named by ToString. When no member matches, as with combined flags
    /// or undefined values, or when the member has no DescriptionAttribute, the plain name is
    /// returned.
    /// </summary>
    private static string GetEnumDescription(Enum value)
    {
        MemberInfo[] members = value.GetType().GetMember(value.ToString());
        if (members.Length == 0)
            return value.ToString();

        object[] attributes = members[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
        if (attributes.Length != 0)
            return ((DescriptionAttribute)attributes[0]).Description;

        return value.ToString();
    }
}
