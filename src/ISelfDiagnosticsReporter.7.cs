/*
 * Disposable reporter that registers diagnostic commands and reports single issues asynchronously.
 */
using Gardalor.SelfDiagnostics;
using System;
using System.Threading.Tasks;

public interface ISelfDiagnosticsReporter : IDisposable
{
    void RegisterCommand(IDiagnosticCommand command);
    Task ReportIssueAsync(SelfDiagnosticsIssue issue);
}
