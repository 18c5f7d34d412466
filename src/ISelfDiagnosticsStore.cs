/*
 * Disposable store that registers a server connection listener and asynchronously returns the list
 * of self-diagnostics issues.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using Gardalor.SelfDiagnostics;

public interface ISelfDiagnosticsStore : IDisposable
{
    void RegisterListener(ServerConnectionInfo connectionInfo);
    Task<List<SelfDiagnosticsIssue>> GetIssuesAsync();
}
