/*
 * Adapts a service host to the diagnostics reporter interface. It forwards the host's
 * IssuesReceived events, starts and stops the host through Begin and End, and passes reported
 * issues to the sink for forced removal. Dispose unsubscribes first, then shuts down and disposes
 * both the host and the sink, so the watcher owns them.
 */
using System;
using System.Collections.Generic;
using Gardalor.SelfDiagnostics;

public sealed class RemoteIssuesWatcher : IDisposable, IDiagnosticsReporter2 {
    private readonly ISelfDiagnosticsSink selfDiagnosticsSink;
    private readonly IServiceHost remoteIssuesChecker;

    public RemoteIssuesWatcher(ISelfDiagnosticsSink selfDiagnosticsSink, IServiceHost remoteIssuesChecker) {
        this.selfDiagnosticsSink = selfDiagnosticsSink;
        this.remoteIssuesChecker = remoteIssuesChecker;
        // Subscribing here means results flow from construction onward, even before Begin.
        this.remoteIssuesChecker.IssuesReceived += OnIssuesReceived;
    }

    public event IssuesReportedHandler IssuesReceived;

    public void Dispose() {
        // Unsubscribing first stops late results from reaching listeners during teardown.
        remoteIssuesChecker.IssuesReceived -= OnIssuesReceived;
        remoteIssuesChecker.Shutdown();
        remoteIssuesChecker.Dispose();
        selfDiagnosticsSink.Dispose();
    }

    public void Report(SelfDiagnosticsIssue issue) {
        selfDiagnosticsSink.ForceRemoveIssueAsync(issue);
    }

    public void Begin() {
        remoteIssuesChecker.Begin();
    }

    public void End() {
        remoteIssuesChecker.Shutdown();
    }

    private void OnIssuesReceived(List<SelfDiagnosticsIssue> issues) {
        IssuesReceived?.Invoke(issues);
    }
}
