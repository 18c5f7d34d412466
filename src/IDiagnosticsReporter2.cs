/*
 * Disposable reporter of self-diagnostics issues, with separate Begin and End methods.
 */
using System;

public interface IDiagnosticsReporter2 : IDisposable
{
    void Report(Gardalor.SelfDiagnostics.SelfDiagnosticsIssue issue);
    void Begin();
    void End();
}
