/*
 * Disposable sink that takes diagnostics reports synchronously and sends issues asynchronously.
 */
using System;
using System.Threading.Tasks;
using Gardalor.SelfDiagnostics;

public interface IIssueSink : IDisposable
{
    void Submit(DiagnosticsReport report);

    Task SendIssueAsync(SelfDiagnosticsIssue issue);
}
