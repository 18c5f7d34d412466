/*
 * Disposable reporter that takes diagnostics requests synchronously and single issues
 * asynchronously.
 */
using System;
using Gardalor.SelfDiagnostics;
using System.Threading.Tasks;

public interface ISelfDiagnosticsReporter2 : IDisposable {
    void Report(DiagnosticsRequest request);
    Task ReportAsync(SelfDiagnosticsIssue issue);

}
