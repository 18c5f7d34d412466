/*
 * A disposable source that registers diagnostics sinks and returns issue lists asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor.SelfDiagnostics;

public interface ISelfDiagnosticsSource : IDisposable
{
    void RegisterSink(IDiagnosticsSink info);

    Task<List<SelfDiagnosticsIssue>> GetIssuesAsync();
}
