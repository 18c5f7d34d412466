/*
 * Disposable reporter that takes a connection-settings filter and reports self-diagnostics issues
 * asynchronously.
 */
using System;
using System.Threading.Tasks;
using Gardalor.SelfDiagnostics;

public interface ISelfDiagnosticsReporter : IDisposable
{
    void ApplyFilter(ConnectionSettings settings);
    Task ReportIssueAsync(SelfDiagnosticsIssue issue);
}
