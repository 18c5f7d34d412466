using System;
using Gardalor.SelfDiagnostics.Issues;

public abstract class IssueNotifierBase : IDisposable, IIssueNotifier, IReleasableResource
{
	public event IssueReportedHandler IssueRaised;
	public event IssueReportedHandler IssueCleared;

	/// <summary>
	/// Shared by every issue this notifier handles, so raising one issue and resolving another uses
	/// the same flag.
	/// </summary>
	protected bool isRaised;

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
		isRaised = true;
		IssueRaised?.Invoke(issue);
	}
	protected void ClearIssue(InternalIssue issue)
	{
		isRaised = false;
		IssueCleared?.Invoke(issue);
	}
	protected void ResolveIssue(InternalIssue issue)
	{
		// A resolve with nothing raised is dropped, so IssueCleared never fires without an earlier
		// IssueRaised.
		if (isRaised == false)
		{
			return;
		}

		ClearIssue(issue);
	}
}
