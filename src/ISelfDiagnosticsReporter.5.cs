/*
 * Disposable contract for reporting self-diagnostics issues, with separate Flush and Clear calls.
 */
using Gardalor;
using Gardalor.SelfDiagnostics;
using System;

public interface ISelfDiagnosticsReporter : IDisposable
{
    void Report(SelfDiagnosticsIssue issue);

    void Flush();

    void Clear();
}
