/*
 * Disposable session that can be opened and closed and given self-diagnostics issues.
 */
using System;
using Gardalor.SelfDiagnostics;

public interface ISelfDiagnosticsSession : IDisposable
{
    void AddIssue(SelfDiagnosticsIssue issue);
    void Open();
    void Close();
}
