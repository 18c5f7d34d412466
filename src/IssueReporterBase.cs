/*
 * Base for diagnostics that raise and resolve issues through two events. isIssueActive tracks
 * whether a raised issue is still outstanding. Report routes by status, and resolution fires only
 * while an issue is active, so a Resolved report with no earlier Actual raises nothing. Dispose
 * and Finish do nothing here and exist for subclasses to override.
 */
using Gardalor.SelfDiagnostics.Issues;
using System;
using System.Runtime;

public abstract class IssueReporterBase : IDisposable, IIssueEvents, IManagedSession
{
    protected bool isIssueActive;

    public virtual void Dispose() { }

    public event IssueEventHandler IssueRaised;
    public event IssueEventHandler IssueResolved;
    
    public virtual void Finish()
    {
    }

    protected void Report(IssueEventArgs issue)
    {
        switch (issue.Status)
        {
            case IssueStatus.Actual:
                OnActualIssue(issue);
                break;
            case IssueStatus.Resolved:
                ResolveIssue(issue);
                break;
            default:
                // Any status other than Actual or Resolved is rejected.
                throw new ArgumentOutOfRangeException();
        }
    }
    
    protected void OnActualIssue(IssueEventArgs issue)
    {
        // The flag is set before handlers run, so they already see the issue as active.
        isIssueActive = true;
        IssueRaised?.Invoke(issue);
    }

    protected void OnResolvedIssue(IssueEventArgs issue)
    {
        isIssueActive = false;
        IssueResolved?.Invoke(issue);
    }
    
    protected void ResolveIssue(IssueEventArgs issue)
    {
        if(!isIssueActive)
            return;

        OnResolvedIssue(issue);
    }
}
