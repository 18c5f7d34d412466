/*
 * Logs the repositories, branches and commits this build came from, read from a version text
 * literal in the code. ParseRepositories turns that text into RepositoryInfo objects with a
 * regular expression. ReportVersion writes one line per object to the info log. GetRepositories
 * returns the same parsed list to other code in the assembly.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;

using Gardalor.Core;

namespace ActiveDirectoryAuthentication
{
    /// <summary> Reports the repositories, branches and commits the program was built from. </summary>
    internal sealed class GitVersionReporter
    {
        /// <summary> Writes the version information to the log. </summary>
        public static void ReportVersion()
        {
            // Any exception from parsing or logging is logged under a fixed error id and not
            // passed on, so version reporting does not stop the caller.
            try
            {
                IEnumerable<RepositoryInfo> assemblies =
                    ParseRepositories("repName: Core; From: release/3.6; Hash: 3fe42ba45650108fcfb1de38952211de1237d5e9;repName: Integration; From: release/3.6; Hash: 9c5ec5ecd01bfbb1073a741b457f1337596a66e0;");

                StringBuilder sb = new StringBuilder();
                foreach (var assembly in assemblies)
                {
                    sb.AppendLine(assembly.ToString());
                }

                // The trim drops the newline AppendLine leaves after the last entry, so the two
                // entries here give two log lines. If nothing matched, the text is empty and the
                // placeholder is logged instead.
                string str = sb.ToString().TrimEnd('\r', '\n');
                var versionInfo = string.IsNullOrEmpty(str) ? "undefined:undefined:undefined" : str;
                ErrorLogger.Logger.LogInfo(versionInfo);
            }
            catch (Exception e)
            {
                ErrorLogger.LogError(e, "46149087021444D386C6B8E95276277D");
            }
        }

        /// <summary> Parses the repository information from the version string. </summary>
        private static IEnumerable<RepositoryInfo> ParseRepositories(string xmlString)
        {
            // Each entry must follow the "repName: X; From: Y; Hash: Z;" layout, case ignored;
            // text that does not fit is skipped, not rejected. Entries need no separator: the hash
            // group's greedy \S+ first runs into the next entry, then backtracks until a ';'
            // follows, so it stops before ";repName".
            var matches = Regex.Matches(xmlString, @"repName: (?<repName>\w+); From: (?<branchName>\S+); Hash: (?<lastCommitHash>\S+);", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
            List<RepositoryInfo> order = new List<RepositoryInfo>();
            foreach (Match match in matches)
            {
                string repName = match.Groups["repName"].Value;
                string branchName = match.Groups["branchName"].Value;
                string lastCommitHash = match.Groups["lastCommitHash"].Value;
                var assembly = new RepositoryInfo(repName, branchName, lastCommitHash);
                order.Add(assembly);
            }
            return order;
        }

        internal static IEnumerable<RepositoryInfo> GetRepositories()
        {
            return ParseRepositories("repName: Core; From: release/3.6; Hash: 3fe42ba45650108fcfb1de38952211de1237d5e9;repName: Integration; From: release/3.6; Hash: 9c5ec5ecd01bfbb1073a741b457f1337596a66e0;");
        }
    }
}
