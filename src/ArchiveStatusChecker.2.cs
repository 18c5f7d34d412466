/*
 * Raises or resolves the ArchiveHasBadStatus issue each time Finish runs. It reads the current
 * server info, asks the analyzer whether the archive has problems, and either reports the issue as
 * resolved or raises it as actual with a description. Both dependencies are required at
 * construction.
 */
using Gardalor.SelfDiagnostics.Issues;

internal sealed class ArchiveStatusChecker : IssueReporterBase
{
	private readonly IServerInfoProvider _serverInfoGetter;

	private readonly IServerArchiveProblemsAnalyzer _serverArchiveProblemsAnalyzer;

	public ArchiveStatusChecker(IServerInfoProvider serverInfoGetter, IServerArchiveProblemsAnalyzer serverArchiveProblemsAnalyzer)
	{
		if (serverInfoGetter == null)
		{
			throw new System.ArgumentNullException("serverInfoGetter");
		}
		if (serverArchiveProblemsAnalyzer == null)
		{
			throw new System.ArgumentNullException("serverArchiveProblemsAnalyzer");
		}
		_serverInfoGetter = serverInfoGetter;
		_serverArchiveProblemsAnalyzer = serverArchiveProblemsAnalyzer;
	}

	public override void Finish()
	{
		var serverInfo = _serverInfoGetter.GetServerInfo();

		var hasIssue = _serverArchiveProblemsAnalyzer.DoesArchiveHasProblems(serverInfo);

		var item = new IssueEventArgs(IssueCode.ArchiveHasBadStatus);
		if (!hasIssue)
		{
			item.Status = IssueStatus.Resolved;
			ResolveIssue(item);
		}
		else
		{
			// The description is built only on the problem path, from the same serverInfo snapshot
			// that was checked.
			var issueDescription = _serverArchiveProblemsAnalyzer.GenerateIssueDescription(serverInfo);
			item.Value = issueDescription;
			OnActualIssue(item);
		}
	}
}
