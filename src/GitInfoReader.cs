/*
 * Parses a fixed string of repository name, branch and commit hash records into RepositoryInfo
 * objects, which are logged one per line and also handed to other code through ReadRepositoryInfo.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

internal sealed class GitInfoReader
{
    private const string GitInfo = "repName: Core; From: release/3.5; Hash: 827759e770cb1a1f83da6a7db5e5a44e3eeaf54d;repName: Integration; From: release/3.5; Hash: 867615a756c43166fc0f320c2300efe7e608bc87;";
    private const string UndefinedInfo = "undefined:undefined:undefined";

    public static void LogRepositoryInfo()
    {
        try
        {
            IEnumerable<RepositoryInfo> infos =
                ParseRepositoryInfo(GitInfo);
            StringBuilder result = new StringBuilder();
            foreach (RepositoryInfo info in infos)
            {
                result.AppendLine(info.ToString());
            }

            // Trailing line breaks from AppendLine are removed; if no record matched, the
            // placeholder text is logged instead.
            string resultStr = result.ToString().TrimEnd('\r', '\n');
            string resultStrToLog = string.IsNullOrEmpty(resultStr) ? UndefinedInfo : resultStr;
            ErrorLogger.Logger.LogInfo(resultStrToLog);
        }
        catch (System.Exception ex)
        {
            // Any failure while parsing or logging is logged here rather than thrown.
            ErrorLogger.LogException(ex, "46149087021444D386C6B8E95276277D");
        }
    }

    private static IEnumerable<RepositoryInfo> ParseRepositoryInfo(string input)
    {
        // Each record must read 'repName: NAME; From: BRANCH; Hash: HASH;', so 'repName: A; From:
        // dev; Hash: ab12;' gives A, dev and ab12; because \S+ is greedy, the hash capture ends at
        // the last semicolon before the next whitespace.
        MatchCollection matches =
            Regex.Matches(input,
                @"repName: (?<repName>\w+); From: (?<branchName>\S+); Hash: (?<lastCommitHash>\S+);",
                RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        List<RepositoryInfo> results = new List<RepositoryInfo>();
        foreach (Match match in matches)
        {
            string repName = match.Groups["repName"].Value;
            string branchName = match.Groups["branchName"].Value;
            string lastCommitHash = match.Groups["lastCommitHash"].Value;

            RepositoryInfo gitInfo =
                new RepositoryInfo(repName, branchName, lastCommitHash);
            results.Add(gitInfo);
        }

        return results;
    }

    internal static IEnumerable<RepositoryInfo> ReadRepositoryInfo() =>
        ParseRepositoryInfo(GitInfo);
}
