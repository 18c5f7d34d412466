/*
 * Disposable reporter that registers a server connection listener and reports self-diagnostics
 * issues asynchronously.
 */
using Gardalor.SelfDiagnostics;
using System;

public interface ISelfDiagnosticsReporter : IDisposable
{
    void RegisterListener(ServerConnectionInfo connectionInfo);
    System.Threading.Tasks.Task ReportIssueAsync(SelfDiagnosticsIssue selfDiagnosticsIssue);
}
