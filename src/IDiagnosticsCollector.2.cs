/*
 * Accepts diagnostics requests and returns the list of self-diagnostics issues asynchronously; it
 * is disposable.
 */
#region

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor.SelfDiagnostics;

#endregion

public interface IDiagnosticsCollector:IDisposable
{
    void Submit(DiagnosticsRequest deviceType);
    Task<List<SelfDiagnosticsIssue>> GetIssuesAsync();
}
