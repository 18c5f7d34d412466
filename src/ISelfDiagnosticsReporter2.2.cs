/*
 * Disposable reporter that records, clears and flushes self-diagnostics issues.
 */
using System;
using Gardalor.SelfDiagnostics;

public interface ISelfDiagnosticsReporter2 : IDisposable
{
    void ReportIssue(SelfDiagnosticsIssue issue);
    void ClearIssues();
    void FlushReports();
}
