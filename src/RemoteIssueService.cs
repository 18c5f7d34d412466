/*
 * Keeps a local copy of issues held by a remote self-diagnostics session and raises events as they
 * appear, change or disappear. Outgoing statuses go straight to the session, and the local list
 * changes only when the session reports its full issue list back. On each report, entries whose
 * code is gone are removed first, then every incoming issue is filtered, deduplicated and stored.
 * Separate locks guard the registered codes and the issue list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.SelfDiagnostics;
using Gardalor.SelfDiagnostics.Issues;

public sealed class RemoteIssueService : IService, IDisposable, ISelfDiagnosticsReporter2, IIssueReporter
{
    private readonly ISelfDiagnosticsSession _remoteIssuesController;
    /// <summary>
    /// Codes registered through ReportIssue. Remote issues with any other code are ignored, and
    /// duplicate registrations are skipped.
    /// </summary>
    private readonly List<IssueCode> _reportedIssueCodes = new List<IssueCode>();
    private readonly List<InternalIssue> _issues = new List<InternalIssue>();
    private readonly object _issuesLock = new object();
    private readonly object _issueCodesLock = new object();
    public RemoteIssueService(ISelfDiagnosticsSession remoteIssuesController)
    {
        if (remoteIssuesController == null)
        {
            throw new ArgumentNullException("remoteIssuesController");
        }

        _remoteIssuesController = remoteIssuesController;
        // Subscribing before Open lets changes raised once the session opens reach the handler.
        _remoteIssuesController.RemoteIssuesChanged += OnRemoteIssuesChanged;
        
        remoteIssuesController.Open();
    }
    
    public void Dispose()
    {
        _remoteIssuesController.RemoteIssuesChanged -= OnRemoteIssuesChanged;
        _remoteIssuesController.Close();
        _remoteIssuesController.Dispose();
    }
    
    public event IssueReportedHandler ActualIssueRaised;
    public event IssueReportedHandler ResolvedIssueRaised;
    public event IssueReportedHandler IssueRemoved;

    public IReadOnlyCollection<InternalIssue> GetActiveIssues()
    {
        lock (_issuesLock)
        {
            // Returns a copy so callers can enumerate it without holding the lock.
            return _issues.ToList();
        }
    }

    public void ReportIssue(IssueCode issueCode)
    {
        lock (_issueCodesLock)
        {
            if (_reportedIssueCodes.Contains(issueCode))
            {
                return;
            }

            _reportedIssueCodes.Add(issueCode);
        }
    }

    /// <summary>
    /// Only forwards to the session. The local list and events follow when the session reports the
    /// change back.
    /// </summary>
    public void SetIssueStatus(IssueCode issueCode, string initiator, IssueStatus status)
    {
        var issue = IssueConversionExtensions.ToSelfDiagnosticsIssue(issueCode, initiator, status);

        _remoteIssuesController.AddIssue(issue);
    }

    private void OnRemoteIssuesChanged(List<SelfDiagnosticsIssue> remoteIssues)
    {
        var removedIssues = new List<InternalIssue>();

        lock (_issuesLock)
        {
            foreach (var existingIssue in _issues)
            {
                // Removal matches on code alone. A local issue with code A and initiator X stays
                // if the remote list holds code A for any initiator.
                if (remoteIssues.All(remote => IssueConversionExtensions.ToInternalIssue(remote).IssueCode != existingIssue.IssueCode))
                {
                    removedIssues.Add(existingIssue);
                }
            }

            foreach (var removedIssue in removedIssues)
            {
                _issues.Remove(removedIssue);
                // Handlers run while _issuesLock is held.
                IssueRemoved?.Invoke(removedIssue);
            }
        }

        // Runs outside _issuesLock. Each issue then takes the locks it needs itself.
        foreach (var remoteIssue in remoteIssues)
        {
            ProcessRemoteIssue(remoteIssue);
        }
    }

    private void ProcessRemoteIssue(SelfDiagnosticsIssue remoteIssue)
    {
        try
        {
            var issue = IssueConversionExtensions.ToInternalIssue(remoteIssue);
            lock (_issueCodesLock)
            {
                if (!_reportedIssueCodes.Contains(issue.IssueCode))
                {
                    return;
                }
            }

            lock (_issuesLock)
            {
                // Skips an update that is no newer than one already held for the same code and
                // initiator; a newer one replaces the older entries for them.
                if (_issues.Any(existing => existing.IssueCode == issue.IssueCode && existing.Initiator.Equals(issue.Initiator) && existing.DateTime >= issue.DateTime))
                {
                    return;
                }

                // For example, held code A with initiator X at 10:00, incoming A with X at 10:05:
                // the old entry goes and the new one is stored.
                _issues.RemoveAll(existing => existing.IssueCode == issue.IssueCode && existing.Initiator.Equals(issue.Initiator));
                _issues.Add(issue);
            }

            // The issue is already stored before its event fires. Any status other than Actual or
            // Resolved throws here and is caught below.
            switch (issue.Status)
            {
                case IssueStatus.Actual:
                    ActualIssueRaised?.Invoke(issue);
                    break;
                case IssueStatus.Resolved:
                    ResolvedIssueRaised?.Invoke(issue);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        catch (Exception exception)
        {
            // Conversion or handler failures are logged and swallowed, so the caller's loop
            // continues with the remaining remote issues.
            LogHost.GetLogger2("SelfDiagnostics").LogInfoException(exception, "Error distributing an event from an external source");        
        }
    }
}
