/*
 * Disposable reporter that takes a diagnostics context and reports one issue at a time
 * asynchronously.
 */
using System;
using System.Threading.Tasks;
using Gardalor.SelfDiagnostics;

public interface ISelfDiagnosticsReporter2 : IDisposable
{
    void SetContext(SelfDiagnosticsContext context);

    Task ReportIssueAsync(SelfDiagnosticsIssue issue);
}
