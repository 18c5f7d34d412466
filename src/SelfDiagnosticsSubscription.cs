/*
 * Couples a reporter and a recording session. AddIssue forwards issues to the reporter, and Open
 * and Close start and stop the session's polling through Flush and Rewind. Batches the session
 * receives are raised again as this object's IssuesReceivedEvent.
 */
using System;
using System.Collections.Generic;
using Gardalor.SelfDiagnostics;

public sealed class SelfDiagnosticsSubscription : IDisposable, ISelfDiagnosticsSession
{
    private readonly ISelfDiagnosticsReporter _eventsInvoker;
    private readonly IRecordingSession _remoteIssuesChecker;

    public SelfDiagnosticsSubscription(ISelfDiagnosticsReporter eventsInvoker, IRecordingSession remoteIssuesChecker)
    {
        _eventsInvoker = eventsInvoker;
        _remoteIssuesChecker = remoteIssuesChecker;
        _remoteIssuesChecker.IssuesReceivedEvent += HandleIssuesReceived;
    }

    public void Dispose()
    {
        // Unsubscribes before stopping, so a poll that finishes during shutdown is not raised
        // again from this object; the session and the reporter are then disposed.
        _remoteIssuesChecker.IssuesReceivedEvent -= HandleIssuesReceived;
        _remoteIssuesChecker.Rewind();
        _remoteIssuesChecker.Dispose();
        _eventsInvoker.Dispose();
    }

    public event SelfDiagnosticsHandler IssuesReceivedEvent;

    public void AddIssue(SelfDiagnosticsIssue issue)
    {
        _eventsInvoker.ReportIssueAsync(issue);
    }

    public void Open()
    {
        _remoteIssuesChecker.Flush();
    }

    public void Close()
    {
        _remoteIssuesChecker.Rewind();
    }

    private void HandleIssuesReceived(List<SelfDiagnosticsIssue> selfDiagnosticsIssues)
    {
        IssuesReceivedEvent?.Invoke(selfDiagnosticsIssues);
    }
}
