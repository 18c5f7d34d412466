using System;
using System.Collections.Concurrent;
using Gardalor.SelfDiagnostics.Issues;

public abstract class IssueNotifierBase : IDisposable, IIssueNotifier, IReleasableResource
{
	public event IssueReportedHandler IssueRaised;
	public event IssueReportedHandler IssueCleared;

	/// <summary>
	/// True while an issue this notifier raised is not cleared; issues are told apart by their Guid,
	/// so resolving one leaves another raised.
	/// </summary>
	protected bool isRaised;
	private readonly ConcurrentDictionary<Guid, bool> raisedIssues = new ConcurrentDictionary<Guid, bool>();

	public virtual void Check()
	{}

	public virtual void Dispose()
	{}

	protected void HandleIssue(InternalIssue issue)
	{
		switch (issue.Status)
		{
			case IssueStatus.Actual:
				RaiseIssue(issue);
				break;
			case IssueStatus.Resolved:
				ResolveIssue(issue);
				break;
			default:
				// Only Actual and Resolved statuses are handled; any other status throws.
				throw new ArgumentOutOfRangeException();
		}
	}
	protected void RaiseIssue(InternalIssue issue)
	{
		raisedIssues[issue.Guid] = true;
		isRaised = true;
		IssueRaised?.Invoke(issue);
	}
	protected void ClearIssue(InternalIssue issue)
	{
		raisedIssues.TryRemove(issue.Guid, out _);
		isRaised = !raisedIssues.IsEmpty;
		IssueCleared?.Invoke(issue);
	}
	protected void ResolveIssue(InternalIssue issue)
	{
		// A resolve of an issue not raised is dropped, so IssueCleared never fires without an earlier
		// IssueRaised.
		if (!raisedIssues.ContainsKey(issue.Guid))
		{
			return;
		}

		ClearIssue(issue);
	}
}
