using System;
using System.Threading.Tasks;
using Gardalor.SelfDiagnostics;

/// <summary>
/// Defines a disposable reporter that takes connection details and sends diagnostic issues
/// asynchronously.
/// </summary>
public interface IDiagnosticsReporter : IDisposable
{
    void Submit(ServerConnectionInfo parameters);

    Task SendIssueAsync(SelfDiagnosticsIssue issue);
}
