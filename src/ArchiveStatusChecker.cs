/*
 * Reports whether the server's archives have a bad status. Each Check reads the current server
 * info and asks the filter's IsCompatible whether there is a problem. It then either resolves the
 * ArchiveHasBadStatus issue or raises it with the filter's report text as data.
 */
using System;
using Gardalor.SelfDiagnostics.Issues;

/// <summary>
/// Анализатор проблемы - статус архива сервера "Отвалился"/"Медленный"/"Переполнен"/"Ошибка". 
/// </summary>
internal sealed class ArchiveStatusChecker : IssueNotifierBase
{
    private readonly IServerInfoResolver _serverInfoGetter;
    private readonly IServerInfoFilter _serverArchiveProblemsAnalyzer;

    public ArchiveStatusChecker(IServerInfoResolver serverInfoGetter, IServerInfoFilter serverArchiveProblemsAnalyzer)
    {
        if (serverInfoGetter == null) throw new ArgumentNullException(nameof(serverInfoGetter));
        if (serverArchiveProblemsAnalyzer == null) throw new ArgumentNullException(nameof(serverArchiveProblemsAnalyzer));
        _serverInfoGetter = serverInfoGetter;
        _serverArchiveProblemsAnalyzer = serverArchiveProblemsAnalyzer;
    }

    public override void Check()
    {
        var serverInfo = _serverInfoGetter.GetServerInfo();
        var hasIssue = _serverArchiveProblemsAnalyzer.IsCompatible(serverInfo);

        // One issue object serves both branches; only its status and data differ between resolving
        // and raising.
        var issue = new InternalIssue(IssueCode.ArchiveHasBadStatus);
        if (!hasIssue)
        {
            issue.Status = IssueStatus.Resolved;
            this.ResolveIssue(issue);
            return;
        }

        // Data carries the filter's report string only when an issue is raised.
        var badArchives = _serverArchiveProblemsAnalyzer.GetFilterName(serverInfo);
        issue.Data = badArchives;
        this.RaiseIssue(issue);
    }
}
