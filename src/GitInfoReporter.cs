/*
 * Keeps a fixed text that lists repositories with their branch and commit hash, and parses it by
 * regex into RepositoryInfo items. LogGitInfo logs one item per line. GetRepositories hands the
 * same parsed list to VersionInfoHelper, which checks the branch names. Any exception during
 * logging is caught and passed to LogHost.LogException with a fixed id, so LogGitInfo never
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

internal sealed class GitInfoReporter
{
    private const string RepositoriesInfo = "repName: Core; From: release/3.6; Hash: 3fe42ba45650108fcfb1de38952211de1237d5e9;repName: Integration; From: release/3.6; Hash: 9c5ec5ecd01bfbb1073a741b457f1337596a66e0;";
    /// <summary>
    /// Logged when parsing yields nothing. Its three colon-separated parts mirror the
    /// name:branch:hash form of RepositoryInfo.ToString.
    /// </summary>
    private const string UndefinedInfo = "undefined:undefined:undefined";

    public static void LogGitInfo()
    {
        try
        {
            IEnumerable<RepositoryInfo> repositories = ParseRepositories(RepositoriesInfo);
            var builder = new StringBuilder();
            foreach (RepositoryInfo repository in repositories)
                builder.AppendLine(repository.ToString());

            // TrimEnd drops the newline that the last AppendLine added.
            string info = builder.ToString().TrimEnd('\r', '\n');
            string message = string.IsNullOrEmpty(info) ? UndefinedInfo : info;
            LogHost.AppConstructLogger.LogInfo(message);
        }
        catch (Exception exception)
        {
            LogHost.LogException(exception, "46149087021444D386C6B8E95276277D");
        }
    }

    private static IEnumerable<RepositoryInfo> ParseRepositories(string text)
    {
        // Each entry has the form "repName: A; From: b/c; Hash: d;". The greedy \S+ groups
        // backtrack to stop before the "; " or ";" that follows. A name with characters outside \w
        // does not match, so its entry is skipped without error.
        MatchCollection matches = Regex.Matches(
            text,
            "repName: (?<repName>\\w+); From: (?<branchName>\\S+); Hash: (?<lastCommitHash>\\S+);",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        var repositories = new List<RepositoryInfo>();
        foreach (Match match in matches)
        {
            string repName = match.Groups["repName"].Value;
            string branchName = match.Groups["branchName"].Value;
            string lastCommitHash = match.Groups["lastCommitHash"].Value;
            repositories.Add(new RepositoryInfo(repName, branchName, lastCommitHash));
        }
        return repositories;
    }

    internal static IEnumerable<RepositoryInfo> GetRepositories() => ParseRepositories(RepositoriesInfo);
}
