/*
 * Disposable collector that takes a ConnectionSettings filter and asynchronously returns
 * self-diagnostics issues.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor.SelfDiagnostics;

public interface IDiagnosticsCollector : IDisposable
{
    void ApplyFilter(ConnectionSettings settings);
    Task<List<SelfDiagnosticsIssue>> GetIssuesAsync();
}
