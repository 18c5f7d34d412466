/*
 * Turns the thinner's task-state counter into ArchiveThinning issue events on each Finish. A value
 * above the last stored one raises an issue, and a value at or below it resolves an issue that is
 * still active.
 */
using Gardalor.SelfDiagnostics.Issues;

internal sealed class ArchiveThinningChecker : IssueReporterBase
{
	private readonly IChannelAnalyser _serverArchiveThinner;

	private int _lastThinnerTaskState;

	public ArchiveThinningChecker(IChannelAnalyser serverArchiveThinner)
	{
		if(serverArchiveThinner == null)
		{
			throw new System.ArgumentNullException("channelAnalyser");
		}
		_serverArchiveThinner = serverArchiveThinner;
	}

	public override void Finish()
	{
		var issueInfo = CreateIssue(_serverArchiveThinner.TasksState);
		if(issueInfo != null)
		{
			Report(issueInfo);
		}
	}

	private IssueEventArgs CreateIssue(int state)
	{
		// Example: last state 2 and new state 5 raises an issue with Value "5"; while that is
		// active, a later 5 or less yields a resolved event and stores that state.
		if(state <= _lastThinnerTaskState)
		{
			if (isIssueActive)
			{
				IssueEventArgs item = new IssueEventArgs(IssueCode.ArchiveThinning);
				item.Status = IssueStatus.Resolved;
				item.Value = state.ToString();
				_lastThinnerTaskState = state;
				return item;
			}
			// With no active issue, a lower or equal state is dropped and the stored threshold is
			// left unchanged.
			return null;
		}
		isIssueActive = true;
		_lastThinnerTaskState = state;
		return new IssueEventArgs(IssueCode.ArchiveThinning)
		{
			DateTime = System.DateTime.UtcNow,
			Value = state.ToString()
		};
	}

}
