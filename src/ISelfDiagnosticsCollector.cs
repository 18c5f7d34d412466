/*
 * Disposable collector that takes a diagnostics context and gathers a list of issues
 * asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor.SelfDiagnostics;

public interface ISelfDiagnosticsCollector : IDisposable
{
    void SetContext(SelfDiagnosticsContext context);

    Task<List<SelfDiagnosticsIssue>> CollectIssuesAsync();
}
