/*
 * Raises an ArchiveThinning issue when the reported thinning depth grows past the last seen value,
 * and resolves it once the depth stops growing after a raise. Check only forwards non-null results
 * to HandleIssue.
 */
using System;
using Gardalor.SelfDiagnostics.Issues;

/// <summary>
/// Анализатор проблемы - на локальном архиве сервера идёт прореживание. 
/// </summary>
internal sealed class ArchiveThinningChecker : IssueNotifierBase
{
    private readonly IChannelAnalyser _channelAnalyser;
    /// <summary>
    /// Starts at 0, so the first positive depth raises an issue.
    /// </summary>
    private int _lastThinnedPercent;

    public ArchiveThinningChecker(IChannelAnalyser channelAnalyser)
    {
        if (channelAnalyser == null) throw new ArgumentNullException(nameof(channelAnalyser));
        _channelAnalyser = channelAnalyser;
    }

    public override void Check()
    {
        var issue = this.GetIssue(_channelAnalyser.ThinningDepth);
        if (issue != null)
            this.HandleIssue(issue);
    }

    private InternalIssue GetIssue(int currentThinnedPercent)
    {
        // Example: with last 0, a depth of 5 raises with data "5"; a following depth of 5 or less
        // yields a resolved issue if isRaised is set.
        if (currentThinnedPercent <= _lastThinnedPercent)
        {
            if (!isRaised)
                return null;

            var issue = new InternalIssue(IssueCode.ArchiveThinning)
            {
                Status = IssueStatus.Resolved,
                Data = currentThinnedPercent.ToString()
            };
            _lastThinnedPercent = currentThinnedPercent;
            return issue;
        }

        isRaised = true;
        _lastThinnedPercent = currentThinnedPercent;
        return new InternalIssue(IssueCode.ArchiveThinning)
        {
            DateTime = DateTime.UtcNow,
            Data = currentThinnedPercent.ToString()
        };
    }
}
