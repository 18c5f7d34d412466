/*
 * Service contract for registering issue notifiers, unregistering work items and reporting issues
 * with a code, message and status.
 */
using Gardalor;
using Gardalor.SelfDiagnostics.Issues;

public interface IDiagnosticsService : IService
{
    void RegisterService<T>(T einfo) where T : IIssueNotifier;

    void UnregisterService<T>(T evt) where T : IWorkItem;

    void ReportIssue(IssueCode issueCode, string message, IssueStatus status);
}
