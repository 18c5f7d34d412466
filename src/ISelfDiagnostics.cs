/*
 * Disposable self-diagnostics contract: register commands, and asynchronously fetch a list of
 * issues.
 */
using Gardalor.SelfDiagnostics;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

public interface ISelfDiagnostics : IDisposable
{
    void RegisterCommand(IDiagnosticCommand command);
    Task<List<SelfDiagnosticsIssue>> GetIssuesAsync();
}
