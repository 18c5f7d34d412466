/*
 * Disposable self-diagnostics service that subscribes with frame settings and returns its list of
 * issues asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor.SelfDiagnostics;

public interface ISelfDiagnosticsService : IDisposable
{
    void Subscribe(FrameSettings settings);

    Task<List<SelfDiagnosticsIssue>> GetIssuesAsync();
}
