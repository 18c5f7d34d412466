/*
 * Disposable reporter that takes SelfDiagnosticsIssue values, with separate Reset and Flush calls.
 */
using System;
using Gardalor.Analysis;
using Gardalor.SelfDiagnostics;

public interface ISelfDiagnosticsReporter : IDisposable
{
    void ReportIssue(SelfDiagnosticsIssue issue);
    void Reset();
    void Flush();
}
