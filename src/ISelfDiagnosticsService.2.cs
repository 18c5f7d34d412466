/*
 * Disposable diagnostics service that takes a DiagnosticsReport and returns current issues as a
 * task-wrapped list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor.SelfDiagnostics;

public interface ISelfDiagnosticsService : IDisposable
{
    void SetIssueHandler(DiagnosticsReport report);

    Task<List<SelfDiagnosticsIssue>> GetIssuesAsync();
}
